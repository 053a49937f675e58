/*
 * One paint tile. SetColour stores the colour, name and (row, column) coordinate given by the
 * palette manager and tints this object's Image. SelectedTile sends them back to that manager
 * together with the tile's position.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPaintSelector : MonoBehaviour
{
    public PaintTileObject paintTileObject;
    public UITabsMaterialManager uiTabsMaterialManager;
    public UIPaintColourPaletteManager uiPaintColourPaletteManager;
    public Vector2Int matrixCoord;
    public Color paintColour;
    public string paintName;

    public void SelectedTile()
    {
        uiPaintColourPaletteManager.OnSelectPaintTile(transform.position, paintColour, paintName);
    }

    public void SetColour(Color colour, string name, Vector2Int coord)
    {
        matrixCoord = coord;
        paintColour = colour;
        paintName = name;
        gameObject.GetComponent<Image>().color = colour;
    }
}
