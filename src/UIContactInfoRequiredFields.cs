/*
 * Shows a form field's required-state feedback by colouring its underline and title from the
 * white-label palette and setting an error label. Checking the text shows the error only for
 * required, empty fields; selecting the field clears the error and highlights the underline, and
 * disabling the object always clears it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;

public class UIContactInfoRequiredFields : MonoBehaviour
{
    public Image underline;
    public TMP_Text titleText;
    public TMP_Text errorText;
    public bool isRequired;

    [Space(10)]
    public PaletteColor NormalColour;
    public PaletteColor SelectedColour;
    public PaletteColor InvalidColour;
    public Color normalColour
    {
        get { return WhiteLabelConfig.GetColor(NormalColour); }
    }

    public Color selectedColour
    {
        get { return WhiteLabelConfig.GetColor(SelectedColour); }
    }

    public Color invalidColour
    {
        get { return WhiteLabelConfig.GetColor(InvalidColour); }
    }

    public void CheckIfEmpty(string text)
    {
        // A field that is not required never shows an error, even when empty.
        if (string.IsNullOrEmpty(text) && isRequired)
        {
            ShowError();
        }else
        {
            ClearError();
        }
    }

    public void ShowError()
    {
        underline.color = invalidColour;
        titleText.color = invalidColour;
        errorText.text = "Required";
    }

    public void ClearError()
    {
        underline.color = normalColour;
        titleText.color = normalColour;
        errorText.text = "";
    }

    public void OnSelectField()
    {
        ClearError();
        // Only the underline takes the selected colour; ClearError has already set the title back
        // to normal.
        underline.color = selectedColour;
    }

    /// <summary>
    /// Clearing on disable means the field comes back without a stale error when shown again.
    /// </summary>
    public void OnDisable()
    {
        ClearError();
    }
}
