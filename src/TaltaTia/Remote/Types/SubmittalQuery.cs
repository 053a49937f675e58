/*
 * When serialized, this produces a body of the form {"data":{"price":true}} or the same with
 * false.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class SubmittalQuery
    {
        public SubmittalQueryData data;

        [Serializable]
        public class SubmittalQueryData
        {
            public bool price;
        }
    }
}
