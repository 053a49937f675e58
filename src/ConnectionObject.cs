using UnityEngine;

/// <summary>
/// Marks a connection point on a product, such as a sink hole a faucet can attach to.
/// </summary>
[System.Serializable]
public class ConnectionObject : MonoBehaviour
{
    //What type of connection
    public ConnectionTypeSO connectionTypeSO;

    //Does the hole have something placed on it
    //(ex Faucet placed on a sink Hole)
    public bool connectionInUse;

    /// <summary>
    /// Uses local position and angles, so the data is relative to the parent product.
    /// </summary>
    public ConnectionInfo connectionInfo()
    {
        // struct that holds the data for this connection to be saved and shared between users
        ConnectionInfo connectionInfo = new ConnectionInfo();
        connectionInfo.connectionTypeSO = connectionTypeSO;
        connectionInfo.connectionLocation = gameObject.transform.localPosition;
        connectionInfo.connectionAngle = gameObject.transform.localEulerAngles;
        connectionInfo.connectionInUse = connectionInUse;
        return connectionInfo;
    }
}
