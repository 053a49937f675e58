/*
 * Defines serializable snapshots of a room, its walls and its custom lights, built by copying
 * fields from the runtime RoomDefinition, WallProperties and RoomDefinition.CustomLight objects.
 * The parameterless constructor gives an empty room with default dimensions. The converting
 * constructor walks the room's walls and lights and wraps each one in its JSON counterpart. Wall
 * data is copied into new lists, so later changes to the runtime lists do not alter a snapshot
 * that has already been built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DORRATEC
{
    [System.Serializable]
    public class RoomDefinitionJson
    {

        public string roomName;

        public WallPropertiesJson[] wallProperties;

        public string roomId;

        public Color ceilingMat;
        public int ceilingMatId;
        public int floorMatId;

        public float wallThickness;
        public float ceilingHeight;
        public float snappingValue;

        public CustomLightJson[] lights;

        /// <summary>
        /// Arrays start empty rather than null, and the ceiling material ID starts at -1 while the
        /// floor starts at 0. Default dimensions are 0.15 wall thickness, 2.75 ceiling height and
        /// 0.1 snapping.
        /// </summary>
        public RoomDefinitionJson() {
            roomName = "";
            wallProperties = new WallPropertiesJson[0];
            roomId = "";
            ceilingMat = new Color();
            ceilingMatId = -1;
            floorMatId = 0;
            wallThickness = 0.15f;
            ceilingHeight = 2.75f;
            snappingValue = 0.1f;
            lights = new CustomLightJson[0];
        }

        /// <summary>
        /// Throws if roomDefinition, or its wall or light collection, is null, because foreach
        /// dereferences them.
        /// </summary>
        public RoomDefinitionJson(RoomDefinition roomDefinition)
        {
            roomName = roomDefinition.roomName;
            List<WallPropertiesJson> wallPropertiesList = new List<WallPropertiesJson>() ;
            foreach (WallProperties wall in roomDefinition.wallProperties) {
                wallPropertiesList.Add(new WallPropertiesJson(wall));
            }
            wallProperties = wallPropertiesList.ToArray();
            roomId = roomDefinition.roomId;
            // The runtime ceilingColor is stored in the field named ceilingMat.
            ceilingMat = roomDefinition.ceilingColor;
            ceilingMatId = roomDefinition.ceilingMatId;
            floorMatId = roomDefinition.floorMatId;
            wallThickness = roomDefinition.wallThickness;
            ceilingHeight = roomDefinition.ceilingHeight;
            snappingValue = roomDefinition.snappingValue;

            List<CustomLightJson> lightsList = new List<CustomLightJson>();
            // After the loop this equals lightsList.Count; it is used only for the log message.
            int lightCount = 0;
            foreach (RoomDefinition.CustomLight light in roomDefinition.lights) {
                lightCount++;
                lightsList.Add(new CustomLightJson(light));
            }
            lights = lightsList.ToArray();
            Debug.Log(string.Format("Added {0} lights to room definition json", lightCount));
        }
    }

    /// <summary>
    /// Snapshot of one light, copied field by field. With no parameterless constructor in code, it
    /// is built only from an existing CustomLight.
    /// </summary>
    [System.Serializable]
    public class CustomLightJson
    {
        [SerializeField] public Vector3 lightPosition;           //Custom light's position
        [SerializeField] public float lightIntensity;            //Custom light's intensity setting
        [SerializeField] public float lightTemperature;          //Custom light's temperature setting
        [SerializeField] public Color lightColor;                //Custom light's color
        [SerializeField] public bool lightTemperatureSetting;    //Custom light's is using temperature setting or not
        [SerializeField] public bool isDefaultLight;             //Custom light is the default light or not

        public CustomLightJson(RoomDefinition.CustomLight customLight)
        {
            lightPosition = customLight.lightPosition;
            lightIntensity = customLight.lightIntensity;
            lightTemperature = customLight.lightTemperature;
            lightColor = customLight.lightColor;
            lightTemperatureSetting = customLight.lightTemperatureSetting;
            isDefaultLight = customLight.isDefaultLight;
        }
    }

    [System.Serializable]
    /// <summary>
    /// Contains all data for a wall including wallpoints,divisionpoints
    /// divisionsmaterials/colors, wall decors
    /// </summary>
    public class WallPropertiesJson 
    {
        /// <summary>
        /// A single Vector3 per wall.
        /// </summary>
        [SerializeField] public Vector3 wallPoints;
        [SerializeField] public List<float> division;
        [SerializeField] public List<Color> divisionColor;
        [SerializeField] public List<int> divisionMatIds;

        [SerializeField] public bool trimTop;
        /// <summary>
        /// Serialized by Unity even without the attribute, because the field is public.
        /// </summary>
        public bool trimBottom;

        [SerializeField] public List<string> wallDecorTypes;
        [SerializeField] public List<Vector3> wallDecorLocalPos;

        /// <summary>
        /// Each list is copied into a new list, and a null source list throws. The division, color
        /// and material ID lists are copied independently, with no check that their counts match.
        /// </summary>
        public WallPropertiesJson(WallProperties wallProperties) {
            wallPoints = wallProperties.wallPoints;
            division = new List<float>(wallProperties.division);
            divisionColor = new List<Color>(wallProperties.divisionColor);
            divisionMatIds = new List<int>(wallProperties.divisionMatIds);
            trimTop = wallProperties.trimTop;
            trimBottom = wallProperties.trimBottom;
            wallDecorTypes = new List<string>(wallProperties.wallDecorTypes);
            wallDecorLocalPos = new List<Vector3>(wallProperties.wallDecorLocalPos);
        }
    } 
}
