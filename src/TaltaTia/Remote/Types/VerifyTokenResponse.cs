/*
 * Wraps a token check at payload.auth: a verify_token flag plus a user container that holds
 * claims.identity names and basic user info.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class VerifyTokenResponse : AbstractResponse
    {
        public VerifyTokenResponsePayload payload;

        [Serializable]
        public class VerifyTokenResponsePayload
        {
            public VerifyTokenResponseAuthInfo auth;

            [Serializable]
            public class VerifyTokenResponseAuthInfo
            {
                /// <summary>
                /// The snake_case names match the JSON keys, which is why they differ from the C#
                /// style used elsewhere.
                /// </summary>
                public bool verify_token;
                public VerifyTokenResponseUserContainer user;

                [Serializable]
                public class VerifyTokenResponseUserContainer
                {
                    public VerifyTokenResponseUserDetails claims;
                    public VerifyTokenResponseUserInfo user;

                    [Serializable]
                    public class VerifyTokenResponseUserInfo
                    {
                        /// <summary>
                        /// uid and office_id are long; username and email are strings.
                        /// </summary>
                        public long uid;
                        public string username;
                        public string email;
                        public long office_id;
                    }

                    [Serializable]
                    public class VerifyTokenResponseUserDetails
                    {
                        public VerifyTokenResponseUserIdentity identity;

                        [Serializable]
                        public class VerifyTokenResponseUserIdentity
                        {
                            /// <summary>
                            /// family_name and given_name come from the token's claims and sit
                            /// apart from the user record above.
                            /// </summary>
                            public string family_name;
                            public string given_name;
                        }
                    }
                }
            }
        }
    }
}
