/*
 * Editor-created asset naming a color and the category it belongs to.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewColor", menuName = "DORRATEC/Palette Color")]
public class PaletteColor : ScriptableObject
{
    public string ColorCategory;
    public string ColorName;
}
