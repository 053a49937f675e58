/*
 * Applies palette colors to the five tint states of this object's Toggle: normal from colorRef,
 * and disabled, highlighted, pressed and selected from their own references.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Toggle))]
public class ToggleColorOverride : ColorOverride
{

    /// <summary>
    /// Each reference may be left null; that state then keeps the color already set on the Toggle.
    /// </summary>
    public PaletteColor disabledColorRef;
    public PaletteColor highlightColorRef;
    public PaletteColor pressedColorRef;
    public PaletteColor selectedColorRef;

    Toggle tgl;

    #region Color Variants


    protected override void SetColor()
    {
        if (tgl == null)
        {
            tgl = GetComponent<Toggle>();
        }
        if (tgl == null)
        {
            Debug.LogError("Cannot find a toggle component on " + gameObject.name);
            return;
        }
        // ColorBlock is a struct, so it is copied here, edited, and assigned back at the end;
        // editing tgl.colors directly would not change the Toggle.
        ColorBlock cb = tgl.colors;
        if (colorRef != null)
        {
            Color c = GetColor(colorRef);
            // Colors equal to missingColor are skipped, leaving that state's existing color.
            if (c != missingColor)
            {
                cb.normalColor = c;
            }
        }

        if (disabledColorRef != null)
        {
            Color c = GetColor(disabledColorRef);
            if (c != missingColor)
            {
                cb.disabledColor = c;
            }
        }
        if (highlightColorRef != null)
        {
            Color c = GetColor(highlightColorRef);
            if (c != missingColor)
            {
                cb.highlightedColor = c;
            }
        }
        if (pressedColorRef != null)
        {
            Color c = GetColor(pressedColorRef);
            if (c != missingColor)
            {
                cb.pressedColor = c;
            }
        }
        if (selectedColorRef != null)
        {
            Color c = GetColor(selectedColorRef);
            if (c != missingColor)
            {
                cb.selectedColor = c;
            }
        }
        tgl.colors = cb;


    }


    #endregion
}
