/*
 * Describes one stored file; its id is a string, while size and userId are long.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class FileResult
    {
        public string id;
        public string mediaType;
        public string origFileName;
        public string path;
        public long size;
        public string uploaded;
        public long userId;
    }
}
