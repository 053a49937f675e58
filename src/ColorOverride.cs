using UnityEngine;
using DORRATEC;

/// <summary>
/// This is a base class intended to be inherited by the individual UI Color Setter classes. 
/// It should be used to contain redundant methods thatare shared b all the UI bits
/// </summary>
public abstract class ColorOverride : MonoBehaviour
{
    public PaletteColor colorRef;    
    /// <summary>
    /// Magenta acts as the "no colour" signal, so a palette entry that really is magenta is also
    /// treated as missing and skipped.
    /// </summary>
    protected Color missingColor = Color.magenta;

    protected void OnEnable()
    {
        if(WhiteLabelConfig.ColorPaletteExists)
            SetColor();

        WhiteLabelConfig.OnColorPalletePopulated += SetColor;
    }

    protected void OnDisable()
    {
        WhiteLabelConfig.OnColorPalletePopulated -= SetColor;
    }

    /// <summary>
    /// This is the main method that is implemented in its child. 
    /// </summary>
    protected abstract void SetColor();

    /// <summary>
    /// Just a wrapper so theat we can proc a generic message for each UI implimentation
    /// </summary>
    /// <param name="paletteColor"></param>
    /// <returns></returns>
    protected Color GetColor(PaletteColor paletteColor)
    {
        // Returns missingColor on an absent palette, a null reference or a failed lookup, so
        // callers only need one check.
        if(!WhiteLabelConfig.ColorPaletteExists)
        {
            return missingColor;
        }

        if (paletteColor == null)
        {
            return missingColor;
        }

        Color colorToSet = new Color();
        colorToSet = WhiteLabelConfig.GetColor(paletteColor);

        if (colorToSet == missingColor)
        {
            Debug.Log($"<color=#FFAA00>Somthing went wrong with getting {paletteColor.ColorCategory} {paletteColor.ColorName} on {gameObject.name}</color>");
            return missingColor;
        }

        return colorToSet;
    }
}
