/*
 * DrawingPatchResult describes a drawing and its products after a patch. CreatorData, which is
 * reused across response types, identifies an actor by firm, office and user.
 */
using System;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class DrawingPatchResult
    {
        /// <summary>
        /// These ids are Int32, while OfficeResult and ListItem use 64-bit ids.
        /// </summary>
        public Int32 id;
        public string name;
        public CreatorData createdBy;
        public CreatorData doneBy;
        public string modifiedDate;
        public ProductResult[] products;
        public bool useAccessibilityStandard;
    }

    [Serializable]
    public class CreatorData
    {
        public DrawingCreatorDataFirm firm;
        public DrawingCreatorDataOffice office;
        public DrawingCreatorDataUser user;

        [Serializable]
        public class DrawingCreatorDataUser
        {
            public Int32 id;
            public string name;
        }

        [Serializable]
        public class DrawingCreatorDataFirm
        {
            public Int32 id;
            public string type;
        }

        [Serializable]
        public class DrawingCreatorDataOffice
        {
            public Int32 id;
        }
    }
}
