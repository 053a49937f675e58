/*
 * Holds a scene object's product metadata in public fields: its connection list, product category,
 * mount definition and SmartAssets component.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetMetadata : MonoBehaviour
{
    public List<ConnectionObject> connections = new List<ConnectionObject>();
    public ProductCategory productCategory;
    public MountDefinition mountDefinition;
    public SmartAssets smartAssets;
    /// <summary>
    /// Fills a new ConnectionInfo with the given type, location and angle, marks it not in use, and
    /// logs it. connectionTypeSO must not be null, because the log line reads its name.
    /// </summary>
    public void AddConnection(ConnectionTypeSO connectionTypeSO, Vector3 location, Vector3 angle)
    {
        ConnectionInfo connectionInfo = new ConnectionInfo();
        connectionInfo.connectionTypeSO = connectionTypeSO;
        connectionInfo.connectionLocation = location;
        connectionInfo.connectionAngle = angle;
        connectionInfo.connectionInUse = false;
        Debug.Log("Added connection to gameObject " + gameObject.name + " of type " + connectionTypeSO.connectionTypeName + " at location " + location);
    }
}
