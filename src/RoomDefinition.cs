/*
 * Serializable room data: walls with their divisions, materials and decor, ceiling and floor
 * settings, and lights. RoomDefinition is a struct, but its lists are references, so a plain
 * assignment copy shares them with the original. The copy constructors build new lists, while the
 * WallProperties and CustomLight objects inside stay shared because both are classes. Material and
 * decor fields may be null while the matching id lists name what belongs there, and the JSON-based
 * constructor creates exactly those null placeholders.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct RoomDefinition
{
    public string roomName;
    public string roomId;
    public Sprite icon;
    public List<WallProperties> wallProperties;
    public Color ceilingColor;
    public MaterialTileObject ceilingMat;
    //Backup to store material id in case the material is not yet loaded when the room is loaded
    public int ceilingMatId;
    public MaterialTileObject floorMat;
    //Backup to store material id in case the material is not yet loaded when the room is loaded
    public int floorMatId;
    /// <summary>
    /// No constructor checks these values, so zero or negative thickness, height or snapping passes
    /// through unchanged.
    /// </summary>
    public float wallThickness;
    public float ceilingHeight;
    public float snappingValue;
    public List<CustomLight> lights;

    /// <summary>
    /// Stores every list as given, so the caller's lists and this room share them; icon defaults to
    /// null.
    /// </summary>
    public RoomDefinition(string roomName, 
                          List<WallProperties> wallProperties, 
                          string roomId, 
                          Color ceilingColor,
                          MaterialTileObject ceilingMat,
                          int ceilingMatId,
                          MaterialTileObject floorMat,
                          int floorMatId,
                          float wallThickness,
                          float ceilingHeight,
                          float snappingValue,
                          List<CustomLight> lights, 
                          Sprite icon = null)
    {
        this.roomName = roomName;
        this.icon = icon;
        this.wallProperties = wallProperties;
        this.roomId = roomId;
        this.ceilingColor = ceilingColor;
        this.ceilingMat = ceilingMat;
        this.ceilingMatId = ceilingMatId;
        this.floorMat = floorMat;
        this.floorMatId = floorMatId;
        this.wallThickness = wallThickness;
        this.ceilingHeight = ceilingHeight;
        this.snappingValue = snappingValue;
        this.lights = lights;
    }

    /// <summary>
    /// Copies the room but drops its icon. A default RoomDefinition has null lists, and new
    /// List&lt;T&gt;(null) throws ArgumentNullException, so both lists must be set first.
    /// </summary>
    public RoomDefinition(RoomDefinition room)
    {
        this.roomName = room.roomName;
        this.icon = null;
        // Setting copy.wallProperties[0].trimTop also changes the source room's first wall,
        // because only the list is new.
        this.wallProperties = new List<WallProperties>(room.wallProperties);
        this.roomId = room.roomId;
        this.ceilingColor = room.ceilingColor;
        this.ceilingMat = room.ceilingMat;
        this.ceilingMatId = room.ceilingMatId;
        this.floorMat = room.floorMat;
        this.floorMatId = room.floorMatId;
        this.wallThickness = room.wallThickness;
        this.ceilingHeight = room.ceilingHeight;
        this.snappingValue = room.snappingValue;
        this.lights = new List<CustomLight>(room.lights);
    }

    /// <summary>
    /// Makes the same copy as the one-argument constructor but keeps the given icon; null lists
    /// throw here as well.
    /// </summary>
    public RoomDefinition(RoomDefinition room, Sprite icon)
    {
        this.roomName = room.roomName;
        this.icon = icon;
        this.wallProperties = new List<WallProperties>(room.wallProperties);
        this.roomId = room.roomId;
        this.ceilingColor = room.ceilingColor;
        this.ceilingMat = room.ceilingMat;
        this.ceilingMatId = room.ceilingMatId;
        this.floorMat = room.floorMat;
        this.floorMatId = room.floorMatId;
        this.wallThickness = room.wallThickness;
        this.ceilingHeight = room.ceilingHeight;
        this.snappingValue = room.snappingValue;
        this.lights = new List<CustomLight>(room.lights);
    }

    /// <summary>
    /// isDefaultLight separates lights made by the parameterless constructor from lights set up
    /// with values. The JSON and copy constructors carry the flag over unchanged.
    /// </summary>
    [System.Serializable]
    public class CustomLight
    {
        [SerializeField]
        public Vector3 lightPosition;
        [SerializeField]
        public float lightIntensity;
        [SerializeField]
        public float lightTemperature;
        [SerializeField]
        public Color lightColor;
        [SerializeField]
        public bool lightTemperatureSetting;
        [SerializeField]
        public bool isDefaultLight;

        public CustomLight(DORRATEC.CustomLightJson customLight)
        {
            lightPosition = customLight.lightPosition;
            lightIntensity = customLight.lightIntensity;
            lightTemperature = customLight.lightTemperature;
            lightColor = customLight.lightColor;
            lightTemperatureSetting = customLight.lightTemperatureSetting;
            isDefaultLight = customLight.isDefaultLight;
        }

        public CustomLight(CustomLight customLight)
        {
            lightPosition = customLight.lightPosition;
            lightIntensity = customLight.lightIntensity;
            lightTemperature = customLight.lightTemperature;
            lightColor = customLight.lightColor;
            lightTemperatureSetting = customLight.lightTemperatureSetting;
            isDefaultLight = customLight.isDefaultLight;
        }

        /// <summary>
        /// Explicit settings always mark the light as not default.
        /// </summary>
        public CustomLight(Vector3 lightPosition, float lightIntensity, float lightTemperature, Color lightColor, bool lightTemperatureSetting)
        {
            this.lightPosition = lightPosition;
            this.lightIntensity = lightIntensity;
            this.lightTemperature = lightTemperature;
            this.lightColor = lightColor;
            this.lightTemperatureSetting = lightTemperatureSetting;
            this.isDefaultLight = false;
        }

        /// <summary>
        /// The default light sits at the origin, white, with intensity 0 and the temperature
        /// setting off.
        /// </summary>
        public CustomLight()
        {
            lightPosition = Vector3.zero;
            lightIntensity = 0;
            lightTemperature = 0;
            lightColor = Color.white;
            lightTemperatureSetting = false;
            isDefaultLight = true;
        }
    }
}

/// <summary>
/// The JSON constructor sizes divisionMat to match divisionMatIds and wallDecor to match
/// wallDecorTypes, so index i refers to the same division or decor item in each pair of lists.
/// </summary>
[System.Serializable]
public class WallProperties
{
    [SerializeField]
    //Endpoint of the wall where two walls are attached, or a random point
    public Vector3 wallPoints;
    [SerializeField]
    //Location or the break point
    public List<float> division;
    [SerializeField]
    public List<Color> divisionColor;
    //Defines what material each division is using
    public List<MaterialTileObject> divisionMat;
    //Backup to store material id in case the material is not yet loaded when the room is loaded
    [SerializeField]
    public List<int> divisionMatIds;
    [SerializeField]
    public bool trimTop;
    [SerializeField]
    public bool trimBottom;
    //List of decor on the wall, can be itemized if you want
    public List<GameObject> wallDecor;
    [SerializeField]
    //Decor ids, in case wall decor is not loaded when room is loaded
    public List<string> wallDecorTypes;
    [SerializeField]
    public List<Vector3> wallDecorLocalPos;

    /// <summary>
    /// Keeps the caller's lists by reference, so later edits to them show up here.
    /// </summary>
    public WallProperties(Vector3 wallPoints,
                          List<float> division,
                          List<Color> divisionColor,
                          List<MaterialTileObject> divisionMat,
                          List<int> divisionMatIds,
                          bool trimTop,
                          bool trimBottom, 
                          List<GameObject> wallDecor, 
                          List<string> wallDecorTypes, 
                          List<Vector3> wallDecorLocalPos)
    {
        this.wallPoints = wallPoints;
        this.division = division;
        this.divisionColor = divisionColor;
        this.divisionMat = divisionMat;
        this.trimTop = trimTop;
        this.trimBottom = trimBottom;
        this.wallDecor = wallDecor;
        this.divisionMatIds = divisionMatIds;
        this.wallDecorTypes = wallDecorTypes;
        this.wallDecorLocalPos = wallDecorLocalPos;
    }

    /// <summary>
    /// Every list is new. Float, Color, int and Vector3 entries are independent copies, but
    /// divisionMat and wallDecor still point at the same MaterialTileObject and GameObject
    /// instances as the source. A null list in the source throws ArgumentNullException.
    /// </summary>
    public WallProperties(WallProperties wallProperties)
    {
        wallPoints = wallProperties.wallPoints;
        division = new List<float>(wallProperties.division);
        divisionColor = new List<Color>(wallProperties.divisionColor);
        divisionMat = new List<MaterialTileObject>(wallProperties.divisionMat);
        divisionMatIds = new List<int>(wallProperties.divisionMatIds);
        trimTop = wallProperties.trimTop;
        trimBottom = wallProperties.trimBottom;
        wallDecor = new List<GameObject>(wallProperties.wallDecor);
        wallDecorTypes = new List<string>(wallProperties.wallDecorTypes);
        wallDecorLocalPos = new List<Vector3>(wallProperties.wallDecorLocalPos);
    }

    /// <summary>
    /// Builds a wall from saved data, where materials and decor exist only as ids and type names.
    /// </summary>
    public WallProperties(DORRATEC.WallPropertiesJson wallProperties)
    {
        wallPoints = wallProperties.wallPoints;
        division = new List<float>(wallProperties.division);
        divisionColor = new List<Color>(wallProperties.divisionColor);
        divisionMat = new List<MaterialTileObject>();
        // Adds one null per id: ids [4, 7, 7] give divisionMat [null, null, null], so
        // divisionMat.Count equals divisionMatIds.Count.
        foreach (int id in wallProperties.divisionMatIds)
        {
            divisionMat.Add(null);
        }
        divisionMatIds = new List<int>(wallProperties.divisionMatIds);
        trimTop = wallProperties.trimTop;
        trimBottom = wallProperties.trimBottom;
        wallDecor = new List<GameObject>();
        // Decor works the same way: three types give three null entries in wallDecor, while
        // wallDecorLocalPos is copied as saved.
        foreach (string type in wallProperties.wallDecorTypes)
        {
            wallDecor.Add(null);
        }
        wallDecorTypes = new List<string>(wallProperties.wallDecorTypes);
        wallDecorLocalPos = new List<Vector3>(wallProperties.wallDecorLocalPos);
    }
}
