/*
 * Three draft visibility options, with default values hide 0, show 1 and showOnly 2.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DORRATEC.NetworkService
{
    public enum ShowDraftOptions { hide, show, showOnly }
}
