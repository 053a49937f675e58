/*
 * Describes the saved form of a spec scene. It holds the spec's ID, a room template with its room
 * definitions and surface materials, the current room, placed drawing instances with position,
 * rotation and mounting height, and screenshot references. Every class here is serializable plain
 * data. Only the outer constructor sets values: it fills the template, current room, drawing array
 * and screenshot array with empty objects so a new spec has no nulls there, and it leaves the
 * modified date unset.
 */
using DORRATEC;

namespace DORRATEC
{
    [System.Serializable]
    public class SpecSceneModel
    {

        public string specId;
        public RoomModel roomTemplate; // spec's associated room template

        public RoomDefinitionJson currentRoomDefinition;

        public DrawingInstanceModel[] drawingsInstances;

        public ScreenShot[] screenShots;

        public string modifiedDate;
        public long modifiedBy;     // userId of person updating
         
        public SpecSceneModel(string id)
        {
            specId = id;
            roomTemplate = new RoomModel();
            currentRoomDefinition = new RoomDefinitionJson();
            drawingsInstances = new DrawingInstanceModel[0];
            screenShots = new ScreenShot[0];
        }

        [System.Serializable]
        public class RoomModel
        {
            public string roomTitle;
            public string currentRoomId = "";
            /// <summary>
            /// Not initialized here, so a new RoomModel such as the constructor's template holds
            /// null until this is assigned.
            /// </summary>
            public RoomDefinitionJson[] roomDefinition;
            public int lastRoomId;
            public RoomSurfaceMaterial[] roomSurfacesMaterials;
        }

        [System.Serializable]
        public class RoomSurfaceMaterial
        {
            public string roomSurfaceName;
            /// <summary>
            /// A surface stores either a color or a texture name string through
            /// WallElementMaterial.
            /// </summary>
            public WallElementMaterial material;
        }

        [System.Serializable]
        public class WallElementMaterial
        {
            public UnityEngine.Color coloredMaterial;
            public string texturedMaterial;
        }

        [System.Serializable]
        public class DrawingInstanceModel
        {
            public string drawingId;
            public string drawingInstanceId;

            public UnityEngine.Vector3 drawingPosition;
            public UnityEngine.Vector3 drawingRotation;

            public OffsetHeight mainProductOffsetHeight;
            /// <summary>
            /// The main product's mounting is saved both as an OffsetHeight reference and as its
            /// HeightName.
            /// </summary>
            public OffsetHeight.HeightName mainProductOffsetHeightName;
            public bool isOfflineDrawing;
            public string offlineProductName;
        }

        [System.Serializable]
        public class ScreenShot
        {
            public string screenShotId;
            public string screenShotName;
            public DORRATECImageType imageType;
        }
    }
}
