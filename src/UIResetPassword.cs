/*
 * Drives the reset-password screen. StartResetPassword stores the key and hides the login-screen
 * elements. On save, the two input fields are validated, then the key and new password are sent to
 * the remote service, and a success or failure panel replaces the form. OnLogInButton and
 * OnTryAgainButton restore the hidden elements, deactivate this object, and return the quick-start
 * window to login or forgot-password. Errors are shown by setting a localization term and tinting
 * the field's underline with palette colours.
 */
using I2.Loc;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using DORRATEC.NetworkService;

public class UIResetPassword : MonoBehaviour
{
    public UILoginManager uiLoginManager;

    public GameObject resetPasswordSuccessfulPanel;
    public GameObject resetPasswordFailurePanel;
    public GameObject resetPasswordPanel;

    public GameObject loginButtons;
    public GameObject expandLoginButton;
    public GameObject welcomeText;
    public GameObject whatStartText;

    public TMP_InputField newPasswordField;
    public TMP_InputField confirmPasswordField;

    public Localize newPasswordErrorText;
    public Localize confirmPasswordErrorText;

    public Image newPasswordUnderline;
    public Image confirmPasswordUnderline;

    private string hubspotKey;
    private string newPassword;

    /// <summary>
    /// These strings are assigned as localization terms, not displayed directly.
    /// </summary>
    private string errorNewPassConditions = "Please input minimum of 9 characters with at least 1 letter and number.";
    private string errorNewPassMisMatch = "The password and confirmation password do not match.";
    [Header("Colours")]
    public PaletteColor NeutralColor;
    public PaletteColor SelectedColor;
    public PaletteColor InvalidColor;
    /// <summary>
    /// The colours are looked up from WhiteLabelConfig on every read rather than stored.
    /// </summary>
    public Color neutralColour { get { return WhiteLabelConfig.GetColor(NeutralColor); } }
    public Color selectedColour { get { return WhiteLabelConfig.GetColor(SelectedColor); } }
    public Color invalidColour { get { return WhiteLabelConfig.GetColor(InvalidColor); } }

    public void StartResetPassword(string key)
    {
        hubspotKey = key;
        loginButtons.SetActive(false);
        expandLoginButton.SetActive(false);
        welcomeText.SetActive(false);
        whatStartText.SetActive(false);                
    }

    public void SetNewPassword(string newPass)
    {
        // A password passes with a digit, a letter and more than 8 characters. For example,
        // "abcdefgh1" (9 characters) passes, while "abcdefg1" fails on length.
        var hasDigit = newPass.Any(char.IsDigit);
        var hasLetter = newPass.Any(char.IsLetter);
        var minLength = newPass.Length > 8;

        // This only clears newPassword on failure and never sets it, so a valid value must already
        // have been stored by SetConfirmPassword.
        if(!hasDigit || !hasLetter || !minLength)
        {
            newPassword = "";
            newPasswordErrorText.Term = errorNewPassConditions;
            newPasswordUnderline.color = invalidColour;
        }
    }

    public void SetConfirmPassword(string confirmPass)
    {
        // string.Equals here is an exact ordinal, case-sensitive comparison with the new-password
        // field's text.
        if (confirmPass.Equals(newPasswordField.text))
        {
            newPassword = confirmPass;
        }
        else
        {
            newPassword = "";
            confirmPasswordErrorText.Term = errorNewPassMisMatch;
            confirmPasswordUnderline.color = invalidColour;
        }
    }

    public void OnShowPasswordToggle(int field) // 0 is newPass / 1 is confirmPass
    {
        switch (field)
        {
            case 0:
                // Toggles between masked and plain text, then selects the field so focus returns
                // to it.
                newPasswordField.contentType = newPasswordField.contentType == TMP_InputField.ContentType.Password ? TMP_InputField.ContentType.Standard : TMP_InputField.ContentType.Password;
                newPasswordField.Select();
                break;
            case 1:
                confirmPasswordField.contentType = confirmPasswordField.contentType == TMP_InputField.ContentType.Password ? TMP_InputField.ContentType.Standard : TMP_InputField.ContentType.Password;
                confirmPasswordField.Select();
                break;
        }
    }

    public void ClearErrors(int field) // 0 is newPass / 1 is confirmPass
    {
        switch (field)
        {
            case 0:
                newPasswordErrorText.Term = "";
                newPasswordUnderline.color = neutralColour;
                break;
            case 1:
                confirmPasswordErrorText.Term = "";
                confirmPasswordUnderline.color = neutralColour;
                break;
        }
    }

    public async void OnSaveButton()
    {
        // Both error states are reset first, so only this attempt's failures are shown.
        ClearErrors(0);
        ClearErrors(1);

        // Order matters here. The confirmation stores the password on a match, then the rule check
        // can clear it. In the reverse order, a matching password that breaks the rules would be
        // sent.
        SetConfirmPassword(confirmPasswordField.text);
        SetNewPassword(newPasswordField.text);

        // An empty value means a mismatch or a rule failure, so the form stays open with its
        // errors shown.
        if (string.IsNullOrEmpty(newPassword))
            return;

        // The form is hidden whatever the result; the returned bool chooses which outcome panel to
        // show.
        var result = await RemoteDataService.Instance.ResetPassword(hubspotKey, newPassword);

        resetPasswordPanel.SetActive(false);
        resetPasswordSuccessfulPanel.SetActive(result);
        resetPasswordFailurePanel.SetActive(!result);
    }

    public void OnLogInButton()
    {
        // Deactivating this object first does not affect ShowLogin, which runs its coroutine on
        // the quick-start controller.
        gameObject.SetActive(false);
        loginButtons.SetActive(true);
        expandLoginButton.SetActive(true);
        welcomeText.SetActive(true);
        whatStartText.SetActive(true);
        uiLoginManager.uiQuickStartWindowController.ShowLogin();
    }

    public void OnTryAgainButton()
    {
        loginButtons.SetActive(true);
        expandLoginButton.SetActive(true);
        welcomeText.SetActive(true);
        whatStartText.SetActive(true);
        // Here the forgot-password view is requested before this object is deactivated.
        uiLoginManager.uiQuickStartWindowController.ShowForgotPassword();
        gameObject.SetActive(false);
    }
}
