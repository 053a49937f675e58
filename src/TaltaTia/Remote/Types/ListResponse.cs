/*
 * Wraps a generic list at payload.list.listItems. ListItem, an Int64 id paired with a string
 * value, is shared with FirmTypeResponse.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class ListResponse : AbstractResponse
    {
        public ListPayload payload;

        [Serializable]
        public class ListPayload
        {
            public ListContainer list;

            [Serializable]
            public class ListContainer
            {
                public ListItem[] listItems;
            }
        }
    }

    [Serializable]
    public class ListItem
    {
        public Int64 id;
        public string value;
    }
}
