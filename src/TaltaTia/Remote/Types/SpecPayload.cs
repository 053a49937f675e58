/*
 * Serializable shapes for spec data: a spec with its address, people and drawings, plus wrappers
 * that nest specs and scene configs at the depths the responses use. Search results sit at
 * payload.spec.specs with paging fields. A single get sits at payload.spec.spec, which is still an
 * array. A drawing can turn itself into a DrawingPatchResult, and the config types wrap a
 * DORRATEC.SpecSceneModel passed to their constructors.
 */
using System;
using TaltaTia.Remote.Types;

namespace TaltaTia.Remote.Types
{
    [Serializable]
    public class SpecResult
    {
        public long id;
        public string name;
        public LocationData address;
        public string area;
        public string bidDate;
        public string[] collaborators; //list of emails
        public SpecDrawing[] drawings;
        public string internalNo;
        public CreatorData modifiedBy;
        public string modifiedDate;
        public string mySqlId;
        public long projectId;
        public string[] specForecasts;
        public string[] tags;

        [Serializable]
        public class SpecDrawing
        {
            public string id;
            public string name;
            public CreatorData createdBy;
            public string createdDate;
            public string description;
            public CreatorData doneBy;
            public CreatorData modifiedBy;
            public string modifiedDate;
            public string mySqlId;
            public string note;
            public bool useAccessibilityStandard;
            public ProductResult[] products;

            /// <summary>
            /// Copies a subset of the drawing, leaving out createdDate, description, modifiedBy,
            /// mySqlId and note. The string id is parsed, so "42" gives 42, while a null,
            /// non-numeric or out-of-int-range id throws. products is assigned by reference, so
            /// both objects share one array.
            /// </summary>
            public DrawingPatchResult drawingPatchResult()
            {
                DrawingPatchResult drawingPatchResult = new DrawingPatchResult();
                drawingPatchResult.id = Int32.Parse(this.id);
                drawingPatchResult.name = this.name;
                drawingPatchResult.createdBy = this.createdBy;
                drawingPatchResult.doneBy = this.doneBy;
                drawingPatchResult.modifiedDate = this.modifiedDate;
                drawingPatchResult.products = this.products;
                drawingPatchResult.useAccessibilityStandard = this.useAccessibilityStandard;
                return drawingPatchResult;
            }
        }
    }

    [Serializable]
    public class SpecSearchResponse : AbstractResponse
    {
        public SpecSearchPayload payload;

        [Serializable]
        public class SpecSearchPayload
        {
            public SpecSearchContainer spec;
        }
    }

    [Serializable]
    public class SpecSearchContainer
    {
        public SpecResult[] specs;
        public bool hasNextPage;
        public int count;
    }

    [Serializable]
    public class SpecGetResponse : AbstractResponse
    {
        public SpecGetResponsePayload payload;

        [Serializable]
        public class SpecGetResponsePayload
        {
            public SpecGetContainer spec;

            [Serializable]
            public class SpecGetContainer
            {
                /// <summary>
                /// This is an array even when one spec is fetched, and an empty array means none
                /// came back.
                /// </summary>
                public SpecResult[] spec;
            }
        }
    }

    /// <summary>
    /// Unlike the search and get responses, this type does not derive from AbstractResponse. Its
    /// config is read as payload.spec.dorratecConfig.
    /// </summary>
    [Serializable]
    public class SpecDORRATECConfigGetResponse
    {
        public SpecDORRATECConfigGetResponsePayload payload;

        [Serializable]
        public class SpecDORRATECConfigGetResponsePayload
        {
            public SpecDORRATECConfigGetContainer spec;

            [Serializable]
            public class SpecDORRATECConfigGetContainer
            {
                public SpecDORRATECConfigResponse dorratecConfig;
            }
        }
    }

    [Serializable]
    public class SpecDORRATECConfigTemplateContainer
    {
        public SpecDORRATECConfigResponse[] dorratecConfigs;
    }

    [Serializable]
    public class SpecDORRATECConfigResponse
    {
        public DORRATEC.SpecSceneModel config;
        public string createdBy;
        public string createdDate;
        public string modifiedDate;
        public string referenceId;

        /// <summary>
        /// Sets only config: createdBy, the dates and referenceId stay null until their public
        /// fields are assigned.
        /// </summary>
        public SpecDORRATECConfigResponse(DORRATEC.SpecSceneModel sceneModel)
        {
            this.config = sceneModel;
        }
        
        /// <summary>
        /// A one-line summary that labels referenceId as specId. Null fields print as empty text,
        /// because string concatenation treats null as empty.
        /// </summary>
        public override string ToString()
        {
            return "Spec dorratec config metadata - specId: " + referenceId + ", createdBy: " + createdBy + ", createdDate: " + createdDate + ", modifiedDate: " + modifiedDate;
        }
    }

    /// <summary>
    /// Holds only the scene model, without the metadata fields that SpecDORRATECConfigResponse has.
    /// </summary>
    [Serializable]
    public class SpecDORRATECConfig
    {
        public DORRATEC.SpecSceneModel config;

        public SpecDORRATECConfig(DORRATEC.SpecSceneModel sceneModel)
        {
            this.config = sceneModel;
        }
    }
}
