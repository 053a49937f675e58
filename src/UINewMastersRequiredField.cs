/*
 * Marks a form field as invalid when its text is blank, using colours taken from the validator.
 * ShowError colours the underline and title and shows the "Required" message. ClearError sets them
 * back to neutral.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UINewMastersRequiredField : MonoBehaviour
{
    public UINewMastersValidator uiNewMastersValidator;
    public Image underline;
    public TMP_Text titleText;
    public TMP_Text errorText;
    private LocalizedString requiredError = "Required";
    public void CheckIfEmpty(string text)
    {
        // IsNullOrWhiteSpace also covers null and empty text. For example, "   " shows the error.
        if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text))
            ShowError();
        else
            ClearError();
    }

    private void OnEnable()
    {
        if(uiNewMastersValidator == null)
        {
            // Each colour method reads this validator, so one must be assigned or found in the
            // scene.
            uiNewMastersValidator = FindObjectOfType<UINewMastersValidator>();
        }
    }
    public void ShowError()
    {
        underline.color = uiNewMastersValidator.invalidColour;
        titleText.color = uiNewMastersValidator.invalidColour;
        errorText.text = requiredError;
    }
    
    public void ClearError()
    {
        underline.color = uiNewMastersValidator.neutralColour;
        titleText.color = uiNewMastersValidator.neutralColour;
        errorText.text = "";
    }

    public void OnSelectField()
    {
        // Resetting first sets the title to neutral and clears the message. Only the underline
        // then gets the selected colour.
        ClearError();
        underline.color = uiNewMastersValidator.selectedColour;
    }

    public void OnDisable()
    {
        // The field is left without an error while disabled.
        ClearError();
    }
}
