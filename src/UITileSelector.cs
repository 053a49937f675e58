/*
 * Forwards a click on one material tile to its manager, together with the material the tile holds.
 */
using UnityEngine;

public class UITileSelector : MonoBehaviour
{
    public MaterialTileObject materialTileObject;
    public UITabsMaterialManager uiTabsMaterialManager;

    public void SelectedTile()
    {
        uiTabsMaterialManager.SelectMaterialTile(materialTileObject);
    }
}
