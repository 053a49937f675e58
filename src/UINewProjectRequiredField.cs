/*
 * Marks a form field as invalid or neutral by recolouring its underline and title with colours
 * from the shared UIManager's spec selection manager, and by showing or clearing a localized
 * "Required" message. Selecting the field or disabling the object clears the error.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UINewProjectRequiredField : MonoBehaviour
{
    public Image underline;
    public TMP_Text titleText;
    public TMP_Text errorText;
    private LocalizedString requiredError = "Required";

    public void CheckIfEmpty(string text)
    {
        // Text made only of whitespace, such as three spaces, counts as empty and shows the error.
        if (String.IsNullOrEmpty(text) || String.IsNullOrWhiteSpace(text))
        {
            ShowError();
            return;
        }
        ClearError();
    }

    public void ShowError()
    {
        underline.color = DORRATEC.UIManager.Instance.uiSpecSelectionManager.invalidColour;
        titleText.color = DORRATEC.UIManager.Instance.uiSpecSelectionManager.invalidColour;
        errorText.text = this.requiredError;
    }

    public void ClearError()
    {
        underline.color = DORRATEC.UIManager.Instance.uiSpecSelectionManager.neutralColour;
        titleText.color = DORRATEC.UIManager.Instance.uiSpecSelectionManager.neutralColour;
        errorText.text = "";
    }

    public void OnSelectField()
    {
        ClearError();
        underline.color = DORRATEC.UIManager.Instance.uiSpecSelectionManager.selectedColour;
    }

    public void OnDisable()
    {
        ClearError();
    }
}
