/*
 * Asset type pairing a paint's title and info text with its color.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewPaintObject", menuName = "DORRATEC/Materials/Paint Tile Object", order = 1)]
public class PaintTileObject : ScriptableObject
{
    public string productTitle;
    public string productInfo;
    public Color color;
}
