/*
 * Plain item records: each holds a GameObject and an id, attachable items add an attachment
 * object, and both subclasses carry a faucet type.
 */
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace DORRATEC
{
    internal class AttachableItem : BaseItem
    {
        public GameObject attachment;

        public FaucetType faucet_type;
    }

    internal class AttachmentItem : BaseItem
    {
        public FaucetType faucet_type;
    }

    internal class BaseItem
    {
        public GameObject gameObject;
        public int id;
    }
}
