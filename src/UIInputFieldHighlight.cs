/*
 * Colours an input field's underline and title by state: selected, neutral, or invalid with a
 * "Required" message when a required field is left empty on deselect. Colours are read from the
 * white-label palette each time, and disabling the object resets the field to neutral.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;

public class UIInputFieldHighlight : MonoBehaviour
{
    [Header("Colours")]
    public PaletteColor NeutralColor;
    public PaletteColor SelectedColor;
    public PaletteColor InvalidColor;

    public Color neutralColour { get { return WhiteLabelConfig.GetColor(NeutralColor); } }
    public Color selectedColour { get { return WhiteLabelConfig.GetColor(SelectedColor); } }
    public Color invalidColour { get { return WhiteLabelConfig.GetColor(InvalidColor); } }

    public Image underline;
    public TMP_Text titleText;
    public TMP_Text errorText;
    public bool isRequired;

    LocalizedString requiredString = "Required";

    private void OnDisable() {
        Clear();
    }

    public void OnDeselect(string value)
    {
        if (isRequired && string.IsNullOrEmpty(value))
        {
            ShowError();
        }
        else
        {
            Clear();
        }
    }

    public void ShowError()
    {
        underline.color = invalidColour;
        titleText.color = invalidColour;
        // The localized "Required" text is written here, and Clear blanks it again.
        errorText.text = requiredString;
    }

    public void Clear()
    {
        underline.color = neutralColour;
        titleText.color = neutralColour;
        if (errorText != null)
        {
            errorText.text = "";
        }
    }

    public void OnSelectField()
    {
        Clear();
        // Only the underline takes the selected colour; the title stays neutral after Clear.
        underline.color = selectedColour;
    }
}
