/*
 * The login token sits at payload.auth.token, and Request.SetToken can carry it into the headers
 * of later requests.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class LoginResponse : AbstractResponse
    {
        public LoginResponsePayload payload;

        [Serializable]
        public class LoginResponsePayload
        {
            public AuthInfo auth;

            [Serializable]
            public class AuthInfo
            {
                public string token;
            }
        }
    }
}
