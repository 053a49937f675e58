/*
 * Holds inspector data for a base gizmo: product identity, split name parts, a colour and two
 * display switches that start on.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseGizmo : MonoBehaviour
{
    public string productName;
    public string productId;
    public string productCategory;
    public List<string> splitString;
    public Color color;
    public bool showDisc = true;
    public bool showLabel = true;
}
