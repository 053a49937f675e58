/*
 * Fills the user profile view and runs the change-password form. Init shows a guest or account
 * name and email, gives every avatar image the default texture and palette tint, then for a
 * signed-in user with an image id swaps in the fetched image. Three edit handlers validate the
 * current, new and confirmation fields and store the results in private state. The save handler
 * re-runs any check that has not passed and only sends the change when all three pass, and the
 * close handler clears fields, messages and state and hides the panel.
 */
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;

public class UIUserSettingsManager : MonoBehaviour
{
    private LocalizedString guestUser = "Guest User";
    private LocalizedString required = "Required";
    private LocalizedString passwordIncorrect = "Password entered is incorrect";

    private LocalizedString passwordNotValid = "Please input a minimum of 9 characters with at least 1 letter and number.";
    private LocalizedString passwordNotMatching = "The new password and confirmation password do not match.";
    /// <summary>
    /// Looked up in the palette on each read.
    /// </summary>
    public Color defaultUserImageColor => WhiteLabelConfig.GetColor(DefaultUserImageColor);

    [Header("User Info")]
    public TMP_Text buttonNameText;
    public TMP_Text nameText;
    public TMP_Text emailText;
    public RawImage[] userImages;
    public Texture defaultUserImage;
    public PaletteColor DefaultUserImageColor;


    [Header("Change Password")]
    public GameObject closeChangePasswordPanel;
    public TMP_InputField currentPasswordField;
    public TMP_Text currentPasswordErrorText;
    public TMP_InputField newPasswordField;
    public TMP_Text newPasswordErrorText;
    public TMP_InputField confirmPasswordField;
    public TMP_Text confirmPasswordErrorText;
    public UISaveEffects saveEffects;

    private string currentPassword;
    private bool isCurrentPasswordVerified;
    private string newPassword;
    private bool isConfirmPasswordMatch;

    /// <summary>
    /// The default texture, tint and a y offset of -2.5 are applied first, so every image shows
    /// something while user info loads. A fetched image later overrides all three.
    /// </summary>
    public async void Init()
    {
        if (DorratecApplication.IsGuest)
        {
            var userName = guestUser.ToString();
            buttonNameText.text = userName;
            nameText.text = userName;
            emailText.text = "";
        }
        else
        {
            var userName =
                UIManager.Instance.remoteDataService.GetGivenName() + " " +
                UIManager.Instance.remoteDataService.GetFamilyName();
            buttonNameText.text = userName;
            nameText.text = userName;
            emailText.text = UIManager.Instance.remoteDataService.GetEmail();
        }

        foreach (var i in userImages)
        {
            i.texture = defaultUserImage;
            i.color = defaultUserImageColor;
            i.rectTransform.localPosition = new Vector3(0f, -2.5f, 0f);
        }

        if (!DorratecApplication.IsGuest)
        {
            var userData = await UIManager.Instance.remoteDataService.GetUserInfo();
            var imageId = userData.imageId;
            if (!string.IsNullOrEmpty(imageId))
            {
                // Only runs when the account has an image id; otherwise the default image stays.
                var image = await UIManager.Instance.remoteDataService.GetAnyImageAsync(imageId, false);
                foreach (var i in userImages)
                {
                    i.texture = image;
                    // White tint shows the fetched texture in its own colours, and the offset is
                    // reset to zero.
                    i.color = new Color(1f, 1f, 1f);
                    i.rectTransform.localPosition = new Vector3(0f, 0f, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Verification is a remote async call. currentPassword is set only when the check succeeds, so
    /// a save sends exactly the text that passed.
    /// </summary>
    public async void OnCurrentPasswordEdit(string password)
    {
        if (string.IsNullOrEmpty(password))
        {
            currentPassword = "";
            isCurrentPasswordVerified = false;
            currentPasswordErrorText.text = required;
            return;
        }

        isCurrentPasswordVerified = await UIManager.Instance.remoteDataService.VerifyPassword(password);
        if (isCurrentPasswordVerified)
        {
            currentPasswordErrorText.text = "";
            currentPassword = password;
        }
        else
        {
            currentPasswordErrorText.text = passwordIncorrect;
            currentPassword = "";
        }
    }

    public void OnNewPasswordEdit(string newPass)
    {
        if (string.IsNullOrEmpty(newPass))
        {
            newPassword = "";
            newPasswordErrorText.text = required;
            return;
        }

        // The new password needs at least one digit, at least one letter and more than 8
        // characters. For example, "abc12345" (8 characters) fails and "abc123456" passes.
        // char.IsLetter and char.IsDigit also accept non-Latin letters and digits.
        if (newPass.Any(char.IsDigit) && newPass.Any(char.IsLetter) && newPass.Length > 8)
        {
            newPassword = newPass;
            newPasswordErrorText.text = "";
        }
        else
        {
            newPassword = "";
            newPasswordErrorText.text = passwordNotValid;
        }
    }

    /// <summary>
    /// The text is compared with the stored newPassword, which is empty unless the new password
    /// passed validation, so a confirmation can only match a valid new password.
    /// </summary>
    public void OnConfirmPasswordEdit(string confirmPass)
    {
        if (string.IsNullOrEmpty(confirmPass))
        {
            isConfirmPasswordMatch = false;
            confirmPasswordErrorText.text = required;
            return;
        }

        if (string.Equals(confirmPass, newPassword))
        {
            isConfirmPasswordMatch = true;
            confirmPasswordErrorText.text = "";
        }
        else
        {
            isConfirmPasswordMatch = false;
            confirmPasswordErrorText.text = passwordNotMatching;
        }
    }

    public async void OnSaveNewPasswordButton()
    {
        // A guest gets the guest login popup, and the form closes without changing anything.
        if (DorratecApplication.IsGuest)
        {
            UIGuestLogin.Instance.InitPopUp();
            OnCloseChangePassword();
        }

        else
        {
            // Set to false whenever any check has to be re-run; the method then returns without
            // sending.
            bool shouldIprint = true;
            if (!isCurrentPasswordVerified)
            {
                // Not awaited, so the verification finishes in the background. This click still
                // returns early, and the user must save again once the field shows no error.
                OnCurrentPasswordEdit(currentPasswordField.text);
                shouldIprint = false;
            }

            if (string.IsNullOrEmpty(newPassword))
            {
                OnNewPasswordEdit(newPasswordField.text);
                shouldIprint = false;
            }

            // Compares the confirmation field with newPassword again, in case the new password was
            // edited after the confirmation matched.
            if (!isConfirmPasswordMatch || !string.Equals(confirmPasswordField.text, newPassword))
            {
                OnConfirmPasswordEdit(confirmPasswordField.text);
                shouldIprint = false;
            }

            if (!shouldIprint)
                return;

            // The form closes whatever the result; the save effect plays only when the service
            // returns true.
            var result = await UIManager.Instance.remoteDataService.ChangePassword(currentPassword, newPassword);
            if (result)
                saveEffects.SaveEffect();

            OnCloseChangePassword();
        }
    }

    public void OnCloseChangePassword()
    {
        currentPasswordField.text = "";
        currentPasswordErrorText.text = "";
        newPasswordField.text = "";
        newPasswordErrorText.text = "";
        confirmPasswordField.text = "";
        confirmPasswordErrorText.text = "";

        isCurrentPasswordVerified = false;
        isConfirmPasswordMatch = false;
        currentPassword = "";
        newPassword = "";
        closeChangePasswordPanel.SetActive(false);
    }

    /// <summary>
    /// Index 0 is the current password field, 1 the new one and 2 the confirmation; any other value
    /// does nothing. Each case switches its field between masked and plain text and selects it.
    /// </summary>
    public void OnShowPasswordToggle(int field)
    {
        switch (field)
        {
            case 0:
            {
                currentPasswordField.contentType = currentPasswordField.contentType == TMP_InputField.ContentType.Password
                    ? TMP_InputField.ContentType.Standard
                    : TMP_InputField.ContentType.Password;
                currentPasswordField.Select();
                break;
            }
            case 1:
            {
                newPasswordField.contentType = newPasswordField.contentType == TMP_InputField.ContentType.Password
                    ? TMP_InputField.ContentType.Standard
                    : TMP_InputField.ContentType.Password;
                newPasswordField.Select();
                break;
            }
            case 2:
            {
                confirmPasswordField.contentType = confirmPasswordField.contentType == TMP_InputField.ContentType.Password
                    ? TMP_InputField.ContentType.Standard
                    : TMP_InputField.ContentType.Password;
                confirmPasswordField.Select();
                break;
            }
        }
    }
}
