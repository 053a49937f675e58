/*
 * Asset type holding one material tile's id, title, info text, icon, two materials and material
 * type.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewMaterialTileObject", menuName = "DORRATEC/Materials/Material Tile Object", order = 1)]
public class MaterialTileObject : ScriptableObject
{

    public int materialId;
    public string productTitle;
    public string productInfo;
    public Sprite tileIcon;

    public Material tileMaterial;
    public Material cutoutMaterial;

    public MaterialTypes materialTypes;

}
