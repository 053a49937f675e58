/*
 * Public string fields for environment URI, app ID, domain and version.
 */
using UnityEngine;

namespace DORRATEC.NetworkService
{
    public class Auth
    {
        public string ENVIRONMENT_URI;
        public string ATS_APP_ID;
        public string DORRATEC_DOMAIN;
        public string VERSION;
    }
}
