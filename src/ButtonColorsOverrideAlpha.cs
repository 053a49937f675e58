/*
 * Works like ButtonColorsOverride, but takes only the RGB of each palette colour and keeps the
 * alpha the button already has for that state. SetColor runs on enable when the palette exists and
 * again each time the palette is populated. Each resolved state is written into a copy of the
 * ColorBlock, and the copy is assigned back once.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This is an Override mangaer class that sets the appropriate color value on ui elements that need it.
/// It should be on the prefab itself and quieried by the UI manager to get the correct values
/// </summary>
[RequireComponent(typeof(Button))]
public class ButtonColorsOverrideAlpha : ColorOverride
{
    public PaletteColor disabledColorRef;
    public PaletteColor highlightColorRef;
    public PaletteColor pressedColorRef;
    public PaletteColor selectedColorRef;

    /// <summary>
    /// Cached on the first successful lookup; while it is null, each SetColor call looks it up
    /// again.
    /// </summary>
    Button btn;

    protected override void SetColor()
    {
        if (btn == null)
        {
            btn = GetComponent<Button>();
        }

        if (btn == null)
        {
            Debug.LogError("Cannot find a button component on " + gameObject.name);
            return;
        }

        // This is a struct copy; changes only reach the button at the final assignment.
        ColorBlock colorToSet = btn.colors;


        if (colorRef != null)
        {
            Color normalColor = GetColor(colorRef);
            if (normalColor != missingColor)
            {
                // Alpha is read from btn.colors, the block the button still holds, not from
                // colorToSet. For example, palette red (1,0,0,1) over a normal colour with alpha
                // 0.5 becomes (1,0,0,0.5).
                normalColor.a = btn.colors.normalColor.a;
                colorToSet.normalColor = normalColor;
            }
        }

        if (disabledColorRef != null)
        {
            Color disabledColor = GetColor(disabledColorRef);
            // A magenta result means there is no palette, no reference or a failed lookup; the
            // disabled state is left unchanged in that case.
            if (disabledColor != missingColor)
            {
                disabledColor.a = btn.colors.disabledColor.a;
                colorToSet.disabledColor = disabledColor;
            }
        }

        if (highlightColorRef != null)
        {
            Color highlightColor = GetColor(highlightColorRef);
            if (highlightColor != missingColor)
            {
                highlightColor.a = btn.colors.highlightedColor.a;
                colorToSet.highlightedColor = highlightColor;
            }
        }

        if (pressedColorRef != null)
        {
            Color pressedColor = GetColor(pressedColorRef);
            if (pressedColor != missingColor)
            {
                pressedColor.a = btn.colors.pressedColor.a;
                colorToSet.pressedColor = pressedColor;
            }
        }

        if (selectedColorRef != null)
        {
            Color selectedColor = GetColor(selectedColorRef);
            if (selectedColor != missingColor)
            {
                selectedColor.a = btn.colors.selectedColor.a;
                colorToSet.selectedColor = selectedColor;
            }
        }

        // Writes back every state that was replaced in one assignment.
        btn.colors = colorToSet;
    }
}
