/*
 * Holds two inspector switches for labels and connection points; both start on.
 */
using UnityEngine;

public class ConnectionGizmo : MonoBehaviour
{
    public bool showLabels = true;
    public bool showConnectionPoints = true;
}
