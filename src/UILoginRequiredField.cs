/*
 * Marks a required form field as invalid or valid from its current text by recolouring its
 * underline and title with colours held by the login manager and by setting the error text's
 * localisation term. When the text is non-empty it also records a "Step 2" analytics event, chosen
 * by the GameObject's name. OnSelectField gives the underline the selected colour unless it
 * currently shows the invalid colour, so an error stays visible while the field has focus.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using DORRATEC.NetworkService;

public class UILoginRequiredField : MonoBehaviour
{
    public Image underline;
    public TMP_Text titleText;
    public Localize errorText;
    private string requiredError = "Required";

    /// <summary>
    /// Null or empty text shows the error. Any other text clears it and then records the analytics
    /// step, so an event is recorded on every check of non-empty text, repeats included.
    /// </summary>
    public void CheckIfEmpty(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            ShowError();
        }
        else
        {
            ClearError();
            SecondPageSignUpAnalytics();
        }
    }

    public void SecondPageSignUpAnalytics()
    {
        // Matching uses the exact GameObject name, so a field with any other name records no
        // event.
        switch (gameObject.name)
        {
            case "INPF_CompanyNameField":
                AnalyticsManager.instance.recordEvent("Step 2 - Company name");
                break;

            case "INPF_CompanyAddressField":
                AnalyticsManager.instance.recordEvent("Step 2 - Company Address");
                break;

            case "INPF_RegistrationCountryField":
                AnalyticsManager.instance.recordEvent("Step 2 - Country");
                break;

            case "INPF_RegisterStateField":
                AnalyticsManager.instance.recordEvent("Step 2 - State/Province");
                break;

            case "INPF_RegisterCityField":
                AnalyticsManager.instance.recordEvent("Step 2 - City");
                break;

            case "INPF_RegisterPostcodeField":
                AnalyticsManager.instance.recordEvent("Step 2 - Zip Postal Code");
                break;
        }
    }

    public void ShowError()
    {
        underline.color = UIManager.Instance.loginManager.invalidColour;
        titleText.color = UIManager.Instance.loginManager.invalidColour;
        // The message is set as a localisation term on the Localize component rather than as
        // literal text.
        errorText.Term = requiredError;
    }

    public void ClearError()
    {
        underline.color = UIManager.Instance.loginManager.neutralColour;
        titleText.color = UIManager.Instance.loginManager.neutralColour;
        errorText.Term = "";
    }

    public void OnSelectField()
    {
        // The error state is detected only by comparing colours, so a field already showing the
        // invalid colour keeps it when selected.
        if (underline.color != UIManager.Instance.loginManager.invalidColour)
        {
            underline.color = UIManager.Instance.loginManager.selectedColour;
        }
    }
}
