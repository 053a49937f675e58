/*
 * Shows the outcome of finishing a registration: it awaits the remote call with the key and email,
 * hides the loading panel, fills both messages with the email, and shows only the success or the
 * failure panel depending on the result.
 */
using I2.Loc;
using DORRATEC.NetworkService;
using TMPro;
using UnityEngine;
using DORRATEC;

public class UICompletedRegistration : MonoBehaviour
{
    public GameObject registrationSuccessfulPanel;
    public GameObject registrationFailurePanel;
    public GameObject registrationLoadingPanel;

    public TMP_Text successText;
    public TMP_Text failureText;

    private LocalizedString successString = "{0} has been registe";
    private LocalizedString failureString = "Unable to register {";

    public async void CompleteRegistration(string key, string email)
    {
        bool success = await RemoteDataService.Instance.CompleteRegistration(key, email);
        registrationLoadingPanel.SetActive(false);

        // Both texts are filled every time; which one the user sees depends only on which panel is
        // activated.
        successText.text = string.Format((string)successString, email);
        registrationSuccessfulPanel.SetActive(success);

        failureText.text = string.Format((string)failureString, email);
        registrationFailurePanel.SetActive(!success);
    }

    public void OnContinueButton()
    {
        gameObject.SetActive(false);
    }
}
