using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using DORRATEC.NetworkService;
using TaltaTia.Remote.Types;

/// <summary>
/// The login and sign-up screen: logs in with e-mail and password or as a guest, signs up a new
/// account over two pages (the user's details, then the company's from UIRegistrationManager),
/// sends the forgotten-password e-mail and resends the activation e-mail of an account not yet
/// activated.
/// </summary>
public class UILoginManager : MonoBehaviour
{
    /// <summary>
    /// What the server knows of an e-mail address: no account, an account not yet activated, or an
    /// active account.
    /// </summary>
    public enum EmailStatus { unique, inactive, active }

    public UIQuickStartWindowController uiQuickStartWindowController;
    public RemoteDataService remoteDataService;

    [Header("Login")]
    public GameObject loginPanel;
    public TMP_InputField usernameField;
    public TMP_InputField passwordField;
    public Button loginButton;
    public GameObject loginLoadingIndicator;
    public GameObject loginErrorPanel;

    [Header("Account Activation")]
    public GameObject inactiveAccountPanel;
    public GameObject activationSentPanel;

    [Header("Forgot Password")]
    public GameObject forgotPasswordPanel;
    public TMP_InputField forgotPasswordEmailField;
    public GameObject forgotPasswordSentPanel;
    public GameObject forgotPasswordFailurePanel;

    [Header("Sign Up")]
    public GameObject signUpPanel;
    public TMP_InputField emailField;
    public TMP_InputField firstNameField;
    public TMP_InputField lastNameField;
    public TMP_InputField signUpPasswordField;
    public TMP_InputField confirmPasswordField;
    public Localize signUpErrorText;
    public GameObject registrationPanel;
    public UIRegistrationManager registrationManager;
    public GameObject signUpSuccessfulPanel;
    public GameObject signUpFailurePanel;

    /// <summary>
    /// Set when the application opens on the sign-up page with the e-mail of a collaboration link
    /// already in emailField, so that opening the page keeps it.
    /// </summary>
    public bool isSignupOnStart;

    [Header("Colours")]
    public PaletteColor NeutralColor;
    public PaletteColor SelectedColor;
    public PaletteColor InvalidColor;
    public Color neutralColour { get { return WhiteLabelConfig.GetColor(NeutralColor); } }
    public Color selectedColour { get { return WhiteLabelConfig.GetColor(SelectedColor); } }
    public Color invalidColour { get { return WhiteLabelConfig.GetColor(InvalidColor); } }

    /// <summary>
    /// These strings are used as localization terms, not as text shown directly.
    /// </summary>
    private string errorRequired = "Required";
    private string errorPassConditions = "Please input minimum of 9 characters with at least 1 letter and number.";
    private string errorPassMisMatch = "The password and confirmation password do not match.";
    private string errorEmailExists = "An account with this email already exists.";

    private SignUp signUp = new SignUp();

    /// <summary>
    /// The address of the account found not activated, at login or at sign-up.
    /// </summary>
    private string inactiveEmail;

    #region Views

    /// <summary>
    /// Shows the login form, or the forgotten-password form in its place, and hides the sign-up
    /// pages and every message.
    /// </summary>
    public void SetLoginUI(bool showForgotPassword)
    {
        HideMessages();
        signUpPanel.SetActive(false);
        registrationPanel.SetActive(false);
        loginPanel.SetActive(!showForgotPassword);
        forgotPasswordPanel.SetActive(showForgotPassword);
        LoginLoading(false);
    }

    /// <summary>
    /// Shows the first sign-up page, empty unless the application opened it with an e-mail.
    /// </summary>
    public void SetSignUpUI()
    {
        HideMessages();
        loginPanel.SetActive(false);
        forgotPasswordPanel.SetActive(false);
        registrationPanel.SetActive(false);
        signUpPanel.SetActive(true);

        if (!isSignupOnStart)
        {
            emailField.text = "";
        }
        isSignupOnStart = false;
        firstNameField.text = "";
        lastNameField.text = "";
        signUpPasswordField.text = "";
        confirmPasswordField.text = "";
        signUp = new SignUp();
    }

    /// <summary>
    /// Shows the forgotten-password form with the address typed for login.
    /// </summary>
    public void OnForgotPasswordButton()
    {
        SetLoginUI(true);
        forgotPasswordEmailField.text = usernameField.text;
    }

    private void HideMessages()
    {
        ShowLoginError(false);
        inactiveAccountPanel.SetActive(false);
        activationSentPanel.SetActive(false);
        forgotPasswordSentPanel.SetActive(false);
        forgotPasswordFailurePanel.SetActive(false);
        signUpSuccessfulPanel.SetActive(false);
        signUpFailurePanel.SetActive(false);
        signUpErrorText.Term = "";
    }

    public void LoginLoading(bool loading)
    {
        loginLoadingIndicator.SetActive(loading);
        loginButton.interactable = !loading;
    }

    public void ShowLoginError(bool show)
    {
        loginErrorPanel.SetActive(show);
    }

    #endregion

    #region Login

    /// <summary>
    /// Logs in with the e-mail and password typed, then loads the application and opens the spec
    /// selection. A refused login of an account not yet activated offers to resend the activation
    /// e-mail; any other failure shows the login error.
    /// </summary>
    public async void OnLoginButton()
    {
        HideMessages();
        LoginLoading(true);
        DorratecApplication.Instance.ToggleGuestLogin(false);

        string email = usernameField.text;
        int result = await remoteDataService.Login(email, passwordField.text);
        if (result == 0 && !string.IsNullOrEmpty(await remoteDataService.GetAccessTokenAsync()))
        {
            EnterApplication();
            return;
        }

        LoginLoading(false);
        if (result == 1 && await remoteDataService.DoesEmailExist(email) == EmailStatus.inactive)
        {
            ShowInactiveAccount(email);
            return;
        }
        ShowLoginError(true);
    }

    /// <summary>
    /// Enters as a guest: the application's own token stands in for a user's.
    /// </summary>
    public void OnGuestLoginButton()
    {
        HideMessages();
        DorratecApplication.Instance.ToggleGuestLogin(true);
        remoteDataService.SetGuestAccessTokenAsAuth();
        EnterApplication();
    }

    private void EnterApplication()
    {
        UIManager.Instance.ToggleLoginPanel(false);
        DorratecApplication.Instance.LoadApplication();
        StateManager.Instance.EnterStateTrigger(DORRATECState.SpecSelection);
    }

    private void ShowInactiveAccount(string email)
    {
        inactiveEmail = email;
        inactiveAccountPanel.SetActive(true);
    }

    /// <summary>
    /// Sends the activation e-mail again to the account found not activated.
    /// </summary>
    public async void OnResendActivationButton()
    {
        bool sent = await remoteDataService.ResendActivationEmail(inactiveEmail);
        inactiveAccountPanel.SetActive(!sent);
        activationSentPanel.SetActive(sent);
    }

    /// <summary>
    /// Sends the e-mail with the link that resets the password of the address typed.
    /// </summary>
    public async void OnSendForgotPasswordButton()
    {
        string email = forgotPasswordEmailField.text;
        if (string.IsNullOrEmpty(email))
        {
            return;
        }

        bool sent = await remoteDataService.TryForgotPassword(email);
        forgotPasswordSentPanel.SetActive(sent);
        forgotPasswordFailurePanel.SetActive(!sent);
    }

    #endregion

    #region Sign Up

    /// <summary>
    /// Checks the first sign-up page and that no account has the address yet, then opens the
    /// company pages.
    /// </summary>
    public async void OnSignUpContinueButton()
    {
        HideMessages();
        string email = emailField.text;
        string password = signUpPasswordField.text;

        if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(firstNameField.text) || string.IsNullOrWhiteSpace(lastNameField.text))
        {
            signUpErrorText.Term = errorRequired;
            return;
        }
        // Same rule as the password reset: at least 9 characters with a letter and a digit.
        if (password.Length < 9 || !password.Any(char.IsLetter) || !password.Any(char.IsDigit))
        {
            signUpErrorText.Term = errorPassConditions;
            return;
        }
        if (password != confirmPasswordField.text)
        {
            signUpErrorText.Term = errorPassMisMatch;
            return;
        }

        EmailStatus status = await remoteDataService.DoesEmailExist(email);
        if (status == EmailStatus.inactive)
        {
            ShowInactiveAccount(email);
            return;
        }
        if (status == EmailStatus.active)
        {
            signUpErrorText.Term = errorEmailExists;
            return;
        }

        signUp.email = email;
        signUp.firstName = firstNameField.text;
        signUp.lastName = lastNameField.text;
        signUp.password = password;
        signUp.confirmPassword = confirmPasswordField.text;

        signUpPanel.SetActive(false);
        registrationPanel.SetActive(true);
        registrationManager.ClearFields();
        registrationManager.indexController.ResetToPageOne();
        registrationManager.GetCompanyTypes();
    }

    /// <summary>
    /// Takes the company page's details into the sign-up.
    /// </summary>
    public void SetCompanyInfo(string companyName, string companyAddress, string companyPostcode, ListItem country, ListItem state, ListItem city, ListItem companyType)
    {
        signUp.companyName = companyName;
        signUp.address = companyAddress;
        signUp.postalZip = companyPostcode;
        signUp.countryId = country.id.ToString();
        signUp.countryName = country.value;
        signUp.provinceId = state.id.ToString();
        signUp.provinceName = state.value;
        signUp.cityId = city.id.ToString();
        signUp.cityName = city.value;
        signUp.firmTypeId = companyType.id;
    }

    /// <summary>
    /// Registers the account; the server then sends the e-mail that activates it.
    /// </summary>
    public async void OnSignUpButton()
    {
        bool success = await remoteDataService.TrySignUp(signUp);
        registrationPanel.SetActive(!success);
        signUpSuccessfulPanel.SetActive(success);
        signUpFailurePanel.SetActive(!success);
    }

    #endregion
}
