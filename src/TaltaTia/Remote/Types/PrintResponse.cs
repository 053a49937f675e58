/*
 * Holds print results under payload, where spec and print share the PrintSpec shape, one
 * PrintResult array per document kind. A separate reply lists brochure cover images under
 * payload.print.coverImages.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class PrintResponse : AbstractResponse
    {
        public PrintPayload payload;

        [Serializable]
        public class PrintPayload
        {
            public PrintSpec spec;
            /// <summary>
            /// Both fields use the same PrintSpec type, so arrays for kinds the server leaves out
            /// stay unset.
            /// </summary>
            public PrintSpec print;

            [Serializable]
            public class PrintSpec
            {
                public PrintResult[] productBrochureDorratec;
                public PrintResult[] submittal;
                public PrintResult[] schedule;
                public PrintResult[] longSpec;
                public PrintResult[] shortSpec;
                public PrintResult[] manufacturerSpecSheet;
                public PrintResult[] revit;
                public PrintResult[] csi;
                public PrintResult[] specBooklet;
                public PrintResult[] printJob;
            }
        }
    }
    
    [Serializable]
    public class PrintResult{
        public string id;
        public string createdDate;
        public string fileId;
        public string filename;
        /// <summary>
        /// numPages and referenceId are Int64, while id and fileId are strings.
        /// </summary>
        public Int64 numPages;
        public Int64 referenceId;
        public string referenceType;
        public string status;
        public string type;
    }
    
    [Serializable]
    public class BrochureCoverImagesResponse : AbstractResponse
    {
        public BrochureCoverImagesPayload payload;

        [Serializable]
        public class BrochureCoverImagesPayload
        {
            public BrochureCoverImagesPrint print;

            [Serializable]
            public class BrochureCoverImagesPrint
            {
                public BrochureCoverImagesItem[] coverImages;
            }
        }
    }
    
    [Serializable]
    public class BrochureCoverImagesItem
    {
        public Int32 id;
        public string main;
        /// <summary>
        /// The Texture2D fields sit beside the string fields main and thumbnail; nothing in these
        /// types loads them.
        /// </summary>
        public UnityEngine.Texture2D mainTexture;
        public string thumbnail;
        public UnityEngine.Texture2D thumbnailTexture;
        public string title;
    }
    
}
