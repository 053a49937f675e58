/*
 * Firm types arrive as ListItem id and value pairs under payload.list.firmTypes, the same shape
 * that ListResponse uses.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class FirmTypeResponse : AbstractResponse
    {
        public FirmTypePayload payload;

        [Serializable]
        public class FirmTypePayload
        {
            public FirmTypeContainer list;

            [Serializable]
            public class FirmTypeContainer
            {
                public ListItem[] firmTypes;
            }
        }
    }
}
