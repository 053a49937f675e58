using TMPro;
using UnityEngine;
using DORRATEC.NetworkService;
using TaltaTia.Remote.Types;

public class UILoginManager : MonoBehaviour
{
    public enum EmailStatus { unique, inactive, active }

    public TMP_InputField usernameField;
    public TMP_InputField emailField;
    public UIQuickStartWindowController uiQuickStartWindowController;
    public RemoteDataService remoteDataService;
    public bool isSignupOnStart;

    public Color neutralColour;
    public Color selectedColour;
    public Color invalidColour;

    public void LoginLoading(bool loading)
    {
    }

    public void ShowLoginError(bool show)
    {
    }

    public void SetLoginUI(bool enable)
    {
    }

    public void SetSignUpUI()
    {
    }

    public void OnForgotPasswordButton()
    {
    }

    public void SetCompanyInfo(string companyName, string companyAddress, string companyPostcode, ListItem country, ListItem state, ListItem city, ListItem companyType)
    {
    }
}
