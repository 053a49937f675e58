/*
 * Wraps the drawings of a spec at payload.spec.drawing and reuses SpecResult.SpecDrawing for each
 * entry.
 */
using System;

namespace TaltaTia.Remote.Types
{
    public class DrawingGetResponse : AbstractResponse
    {
        public DrawingResponsePayload payload;

        [Serializable]
        public class DrawingResponsePayload
        {
            public SpecDrawingResult spec;

            [Serializable]
            public class SpecDrawingResult
            {
                public SpecResult.SpecDrawing[] drawing;
            }
        }
    }
}
