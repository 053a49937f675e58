/*
 * A serializable material description whose strings start empty rather than null and whose colour
 * starts white.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialMetadata
{
    public string name = string.Empty;
    public string category = string.Empty; //Shelf or Accessory
    public string brand = string.Empty;
    public string colorCode = string.Empty;
    public string finish = string.Empty; //Woodgrain, steel, glass
    public Color color = Color.white;
}
