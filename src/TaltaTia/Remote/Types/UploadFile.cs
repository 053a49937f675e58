/*
 * A serializable copy of Request's nested UploadFile with the same constructor and fields.
 * Request's upload POST takes the nested type, not this one.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class UploadFile
    {
        /// <summary>
        /// The arguments are key, name, file, contentType, but they are assigned in a different
        /// order; the order has no effect.
        /// </summary>
        public UploadFile(string key, string name, string file, string contentType)
        {
            this.ContentType = contentType;
            this.Key = key;
            this.Name = name;
            this.File = file;
        }

        public string ContentType;
        public string File;
        public string Key;
        public string Name;
    }
}
