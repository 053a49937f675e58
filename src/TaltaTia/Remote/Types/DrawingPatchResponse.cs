/*
 * Wraps the patch reply at payload.spec, with an array of DrawingPatchResult plus a message
 * string. Its nested types are separate from the same-named ones in DrawingGetResponse.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class DrawingPatchResponse : AbstractResponse
    {
        public DrawingResponsePayload payload;

        [Serializable]
        public class DrawingResponsePayload
        {
            public SpecDrawingResult spec;

            [Serializable]
            public class SpecDrawingResult
            {
                public DrawingPatchResult[] drawing;
                public string message;
            }
        }
    }
}
