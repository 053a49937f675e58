/*
 * Wraps AccountResult under payload.account, beside the inherited meta block.
 */
using System;
using DORRATEC.NetworkService;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class AccountResponse : AbstractResponse
    {
        public AccountResponsePayload payload;

        [Serializable]
        public class AccountResponsePayload
        {
            public AccountResult account;
        }
    }
}
