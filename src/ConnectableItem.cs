/*
 * Keeps an array of connection slots, each linking to another GameObject, and lets slots be set,
 * cleared and used to move linked objects together. The parameterless Disconnect clears every slot
 * here and also has each linked object's ConnectableItem clear its slots that point back, so links
 * are removed on both sides. connectedItems must hold non-null entries before any slot is used;
 * initializeArray builds such an array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConnectableItem : MonoBehaviour
{
    public class ConnectedItem
    {
        public GameObject connectedObject;
        public int connectionIndex = -1;
    }
    
    public void Connect(int index, GameObject gameObject)
    {
        // Only this side's slot is set, and index must be within connectedItems.
        connectedItems[index].connectedObject = gameObject;
        GameObject connectedObject = connectedItems[index].connectedObject;
        Debug.Log("CONNECT: " + (connectedObject == null ? "<none>" : connectedObject.name) + " TO " + this.name);
    }

    public bool Connect(ConnectableItem toConnect)
    {
        return false;
    }

    public void Disconnect(int index)
    {
        GameObject connectedObject = connectedItems[index].connectedObject;
        Debug.Log("DISCONNECT: " + (connectedObject == null ? "<none>" : connectedObject.name) + " FROM " + this.name);
        connectedItems[index].connectedObject = null;
    }

    public void Disconnect(ConnectableItem toDisconnect)
    {
        // Clears every slot pointing at that object, not just the first.
        for (int i = 0, n = connectedItems.Length; i < n; i++)
        {
            if (connectedItems[i].connectedObject == toDisconnect.gameObject)
            {
                Disconnect(i);
            }
        }
    }

    public void Disconnect()
    {
        for (int i = 0, N = connectedItems.Length; i < N; i++)
        {
            GameObject connectedObject = connectedItems[i].connectedObject;

            if (connectedObject == null)
            {
                continue;
            }

            var connectableItem = connectedObject.GetComponent<ConnectableItem>();
            if (connectableItem != null)
            {
                // The other side runs the single-target overload, which only clears its own slots,
                // so the calls do not bounce back here.
                connectableItem.Disconnect(this);
            }

            Disconnect(i);
        }
    }


    public T[] initializeArray<T>(int size) where T : new()
    {
        // ConvertAll swaps each default entry for new T(), so a size of 3 with ConnectedItem
        // yields three separate objects rather than nulls.
        return Array.ConvertAll(new T[size], (_) => new T());
    }

    public AssetMetadata assetMetadata;
    public ConnectedItem[] connectedItems;

    public static List<ConnectedItem[]> GetPossibleConnections(GameObject connecter, GameObject connectee)
    {
        List<ConnectedItem[]> connections = new List<ConnectedItem[]>();
        return connections;
    }

    internal static void MoveConnectedItems(GameObject connectedItem, Vector3 delta)
    {
        ConnectableItem connectableItem = connectedItem.GetComponent<ConnectableItem>();
        if (connectableItem == null)
        {
            return;
        }

        connectableItem.MoveConnectedItems(delta);
    }

    /// <summary>
    /// Only direct links move: a delta of (0, 0, 1) shifts each linked object one unit along z,
    /// without following their own links.
    /// </summary>
    private void MoveConnectedItems(Vector3 delta)
    {
        for (int i = 0, N = connectedItems.Length; i < N; i++)
        {
            if (connectedItems[i].connectedObject == null)
            {
                continue;
            }

            connectedItems[i].connectedObject.transform.position += delta;
        }
    }

    public void Start()
    {
        assetMetadata = GetComponent<AssetMetadata>();
    }
}
