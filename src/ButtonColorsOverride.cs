/*
 * Pushes palette colours from the white-label config onto the five state colours of a Button on
 * the same GameObject. The base class calls SetColor when the component is enabled if the palette
 * already exists, and again each time the palette is populated. SetColor copies the button's
 * ColorBlock, replaces each state whose reference resolves to a real colour, and writes the whole
 * block back once.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This is an Override mangaer class that sets the appropriate color value on ui elements that need it.
/// It should be on the prefab itself and quieried by the UI manager to get the correct values
/// </summary>
[RequireComponent(typeof(Button))]
public class ButtonColorsOverride : ColorOverride
{
    public PaletteColor disabledColorRef;
    public PaletteColor highlightColorRef;
    public PaletteColor pressedColorRef;
    public PaletteColor selectedColorRef;

    /// <summary>
    /// Looked up on the first SetColor call and reused; if the lookup finds nothing it stays null
    /// and is tried again on the next call.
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

        // ColorBlock is a struct, so the edits go to this copy and only take effect when it is
        // assigned back at the end. A state with no reference, or one that does not resolve, keeps
        // its current value.
        ColorBlock colorToSet = btn.colors;


        if (colorRef != null)
        {
            Color normalColor = GetColor(colorRef);
            // GetColor returns the magenta sentinel for a missing palette, a null reference or a
            // failed lookup, so a palette entry that is exactly magenta is skipped too.
            if (normalColor != missingColor)
            {
                colorToSet.normalColor = normalColor;
            }
        }

        if (disabledColorRef != null)
        {
            Color disabledColor = GetColor(disabledColorRef);
            if (disabledColor != missingColor)
            {
                colorToSet.disabledColor = disabledColor;
            }
        }

        if (highlightColorRef != null)
        {
            Color highlightColor = GetColor(highlightColorRef);
            if (highlightColor != missingColor)
            {
                colorToSet.highlightedColor = highlightColor;
            }
        }

        if (pressedColorRef != null)
        {
            Color pressedColor = GetColor(pressedColorRef);
            if (pressedColor != missingColor)
            {
                colorToSet.pressedColor = pressedColor;
            }
        }

        if (selectedColorRef != null)
        {
            Color selectedColor = GetColor(selectedColorRef);
            if (selectedColor != missingColor)
            {
                colorToSet.selectedColor = selectedColor;
            }
        }

        // A single assignment applies all state changes together.
        btn.colors = colorToSet;
    }
}
