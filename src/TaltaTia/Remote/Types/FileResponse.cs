/*
 * Wraps a list of uploaded-file records at payload.file.files, one FileResult per file.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class FileResponse : AbstractResponse
    {
        public FileResponsePayload payload;

        [Serializable]
        public class FileResponsePayload
        {
            public FileResponseContainer file;

            [Serializable]
            public class FileResponseContainer
            {
                public FileResult[] files;
            }
        }
    }
}
