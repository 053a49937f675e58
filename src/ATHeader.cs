/*
 * Shows the logged-in username and the connected environment in a header. OnInit subscribes
 * OnLogin to ATLogin's success event, and OnDispose removes it. ATLogin is found because every
 * module registers before any OnInit runs.
 */
using TMPro;
using UnityEngine;
using DORRATEC.NetworkService;

public class ATHeader : ATModule
{
    public TextMeshProUGUI usernameDisplay;
    public TextMeshProUGUI environmentDisplay;


    public override System.Threading.Tasks.Task<bool> OnInit()
    {
        // Without a registered ATLogin nothing is subscribed, and the header never updates.
        if (ATApplication.TryGetInstance(out ATLogin login))
        {
            login.OnLoginSuccessful += OnLogin;
        }
        return base.OnInit();
    }

    public override void OnDispose()
    {
        if (ATApplication.TryGetInstance(out ATLogin login))
        {
            login.OnLoginSuccessful -= OnLogin;
        }
        base.OnDispose();
    }

    public void OnLogin(string username)
    {
        Debug.Log("Login Successful!");
        usernameDisplay.text = username;

        if (ATApplication.TryGetInstance(out ATNetworkModule networkModule))
        {
            // Can assign null when the environment is blank.
            environmentDisplay.text = networkModule.GetConnectedEnvironment();
        }
    }
}
