/*
 * Login panel module that registers itself so other modules can subscribe to its events. OnInit
 * attaches its own handlers: a successful login clears the error text and hides the panel, and
 * OnLogout shows it again. The button handler sends the field contents to RemoteDataService.Login
 * and maps the returned status to an event or an error message.
 */
using System;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC.NetworkService;

public class ATLogin : ATModule
{
    [SerializeField] TMP_InputField UserName;
    [SerializeField] TMP_InputField Password;
    [SerializeField] TextMeshProUGUI IncorrectUsernameOrPassword;

    string IncorrectCredentials = "Your username and/or password is incorrect";
    string NetworkError = "There was an error while logging in, please check your internet connection";

    /// <summary>
    /// Public delegate fields, so any holder of this module can add, replace or invoke them; adding
    /// to a null Action is allowed.
    /// </summary>
    public Action<string> OnLoginSuccessful;
    public Action OnLogout;

    public override void RegisterInstances()
    {
        ATApplication.RegisterInstance(this);
    }

    public override Task<bool> OnInit()
    {
        // Handlers from other modules, such as ATHeader, run in the order their OnInit calls
        // subscribed them, which follows the modules list.
        OnLogout += LogOut;
        OnLoginSuccessful += SetLoginUI;
        return base.OnInit();
    }

    public override void OnDispose()
    {
        OnLogout -= LogOut;
        OnLoginSuccessful -= SetLoginUI;
        base.OnDispose();
    }

    public async void OnLoginButtonClicked()
    {
        if (ATApplication.TryGetInstance(out RemoteDataService remoteDataService))
        {
            // The raw result is cast to LoginRequestStatus; a value outside the three cases leaves
            // the UI unchanged.
            switch ((LoginRequestStatus)await remoteDataService.Login(UserName.text, Password.text))
            {
                case LoginRequestStatus.Success:
                    // Listeners receive the username exactly as typed in the field.
                    OnLoginSuccessful?.Invoke(UserName.text);
                    break;
                case LoginRequestStatus.AuthenticationFailed:
                    IncorrectUsernameOrPassword.text = IncorrectCredentials;
                    break;
                case LoginRequestStatus.ErrorOccurred:
                    IncorrectUsernameOrPassword.text = NetworkError;
                    break;
            }
        }

    }

    void SetLoginUI(string username)
    {
        IncorrectUsernameOrPassword.text = string.Empty;
        // Deactivating the GameObject hides the whole panel.
        gameObject.SetActive(false);
    }

    void LogOut()
    {
        gameObject.SetActive(true);
    }
}
