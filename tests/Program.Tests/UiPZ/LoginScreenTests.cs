/*
 * Each test starts the main scene through TestHost, drives the login screen with command strings
 * ("press", "set", "call", "wait") and then reads the components' fields or what the test server
 * recorded. The server's Accounts, Offices, UserOffice and AnalyticsEvents let the sign-up tests
 * follow the form's values to the stored office. Sign-up steps must run in order: the first page's
 * continue button opens the company page, and confirming that page opens the role page before the
 * final sign-up button sends anything. The update-dialogue test changes shared server state and
 * restores it in a finally block.
 */
using System.Linq;
using DORRATEC;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The login screen's P–Z jobs: its version label and the window resizing between its forms, the
/// sign-up page's field highlights, the sign-up's company page, the password reset's checks, the
/// update dialogue and the white-label features of the start.
/// </summary>
public class UiPZLoginScreenTests
{
    /// <summary>
    /// The login form sets the quick-start window's height to 920 and shows the tab buttons, while
    /// the sign-up form shrinks it to 720 and hides them. Each check follows a "wait" so the switch
    /// has finished.
    /// </summary>
    [Fact]
    public void TheLoginWindowShowsTheVersionAndResizesToEachForm()
    {
        TestHost.StartMain();
        // The version list's first label is read by its path and must match the app's version text
        // exactly.
        Assert.Equal("v1.0.0", TestHost.Get("UIManager.txtVersionList.0"));
        // Without a link the reset and registration panels stay closed.
        Assert.False(TestHost.Find<UIResetPassword>().gameObject.activeSelf || TestHost.Find<UICompletedRegistration>().gameObject.activeSelf);
        var login = TestHost.Find<UILoginManager>();
        // The window's RectTransform sizeDelta.y is the height that each form sets.
        var window = login.uiQuickStartWindowController.GetComponent<RectTransform>();

        TestHost.Run("press ShowLogin", "wait");
        Assert.Equal(920f, window.sizeDelta.y);
        Assert.True(login.loginPanel.activeSelf);
        Assert.True(login.uiQuickStartWindowController.buttonsPanel.activeSelf);

        TestHost.Run("press ShowSignUp", "wait");
        Assert.Equal(720f, window.sizeDelta.y);
        Assert.True(login.signUpPanel.activeSelf);
        Assert.False(login.loginPanel.activeSelf);
        Assert.False(login.uiQuickStartWindowController.buttonsPanel.activeSelf);
    }

    /// <summary>
    /// Follows one sign-up from the company page through to the office the server stores, plus the
    /// analytics events counted along the way.
    /// </summary>
    [Fact]
    public void CompanyPageHandsTheCompanyAndThePlacePickedToTheSignedUpAccount()
    {
        TestHost.StartMain();
        // Eight hex characters of a new GUID make the address unique on every run, so the Accounts
        // lookup below finds only the account this run created.
        string email = "pz-" + System.Guid.NewGuid().ToString("N").Substring(0, 8) + "@harbour.example";
        // The event count is taken before the sign-up starts, so Skip(events) later reads only the
        // events this test raised.
        int events = TestHost.Server.AnalyticsEvents.Count;
        TestHost.Run("press ShowSignUp", "wait", "set UILoginManager.emailField " + email,
            "set UILoginManager.firstNameField Ari", "set UILoginManager.lastNameField Stone", "set UILoginManager.signUpPasswordField " + Pz.Password,
            "set UILoginManager.confirmPasswordField " + Pz.Password, "press OnSignUpContinueButton", "wait");
        var registration = TestHost.Find<UIRegistrationManager>();
        // The first option is blank so no type starts chosen. "Interior Designer" sits at index 2,
        // the same number as the firmTypeId the office is expected to carry.
        Assert.Equal(new[] { "", "Architect", "Interior Designer", "Contractor", "Facility Manager" }, registration.companyTypesDropdown.options.Select(o => o.text));

        // The second row of each list: United States, California, San Francisco.
        TestHost.Run("set UIRegistrationManager.companyNameField \"Harbour Works\"", "set UIRegistrationManager.companyAddressField \"12 Quay Street\"",
            "set UIRegistrationManager.companyPostcodeField 94105", "set UIRegistrationManager.companyTypesDropdown \"Interior Designer\"",
            "press CountryList", "wait", "press \"CountryItem(Clone)\" 1", "wait", "press \"StateItem(Clone)\" 1", "wait", "press \"CityItem(Clone)\" 1",
            "press ConfirmInformation", "wait");
        // Confirming the company page swaps it for the role page and moves the page's bottom
        // offset to 420.
        Assert.True(registration.indexController.rolePanel.activeSelf);
        Assert.False(registration.indexController.companyInfoPanel.activeSelf);
        Assert.Equal(420f, registration.indexController.GetComponent<RectTransform>().offsetMin.y);

        // The account only exists after this press. Its office is then found through UserOffice,
        // keyed by the new user's id.
        TestHost.Run("press OnSignUpButton", "wait");
        var account = TestHost.Server.Accounts[email];
        var office = TestHost.Server.Offices[TestHost.Server.UserOffice[account.UserId]];
        // The four office fields are compared as one tuple, so a failure shows all of them
        // together.
        Assert.Equal(("Harbour Works", "12 Quay Street", "94105", 2L), ((string)office["officeName"], (string)office["address1"], (string)office["postalZip"], (long)office["firmTypeId"]));
        // The chosen place is nested as location, then country, province or city, then value.
        Assert.Equal(("United States", "California", "San Francisco"), ((string)office["location"]["country"]["value"], (string)office["location"]["province"]["value"], (string)office["location"]["city"]["value"]));
        var recorded = TestHost.Server.AnalyticsEvents.Skip(events).Select(e => (string)e["event_type"]).ToList();
        Assert.Contains("Step 2 - Organization type", recorded);
        Assert.Contains("Sign Up - Step 3", recorded);
        // The sign-up's success shows and is counted.
        Assert.True(TestHost.Find<UILoginManager>().signUpSuccessfulPanel.activeSelf);
        Assert.Contains("Sign Up - Complete", recorded);
    }

    [Fact]
    public void SignUpGoesBackToTheLogInTabAndTheRolePageToTheCompanyPage()
    {
        TestHost.StartMain();
        var login = TestHost.Find<UILoginManager>();
        // Going back from sign-up has to restore the whole login layout: its panel, the tab
        // buttons and the 920 height.
        TestHost.Run("press ShowSignUp", "wait", "press ShowLogin", "wait");
        Assert.Equal((true, true, false), (login.loginPanel.activeSelf, login.uiQuickStartWindowController.buttonsPanel.activeSelf, login.signUpPanel.activeSelf));
        Assert.Equal(920f, login.uiQuickStartWindowController.GetComponent<RectTransform>().sizeDelta.y);
        // WaitFor returns false when the state never comes, and the message names the missing
        // state.
        Assert.True(TestHost.WaitFor("LoginTab"), "no LoginTab state");

        string email = "pz-" + System.Guid.NewGuid().ToString("N").Substring(0, 8) + "@harbour.example";
        TestHost.Run("press ShowSignUp", "wait", "set UILoginManager.emailField " + email, "set UILoginManager.firstNameField Ari",
            "set UILoginManager.lastNameField Stone", "set UILoginManager.signUpPasswordField " + Pz.Password,
            "set UILoginManager.confirmPasswordField " + Pz.Password, "press OnSignUpContinueButton", "wait",
            "set UIRegistrationManager.companyNameField \"Harbour Works\"", "set UIRegistrationManager.companyAddressField \"12 Quay Street\"",
            "set UIRegistrationManager.companyPostcodeField 94105", "set UIRegistrationManager.companyTypesDropdown \"Interior Designer\"",
            "press CountryList", "wait", "press \"CountryItem(Clone)\" 1", "wait", "press \"StateItem(Clone)\" 1", "wait", "press \"CityItem(Clone)\" 1",
            "press ConfirmInformation", "wait");
        // The company and role pages are both children of this index controller.
        var pages = TestHost.Find<UIRegistrationIndexController>();
        Assert.True(pages.rolePanel.activeSelf);
        TestHost.Run("press PreviousPage", "wait");
        Assert.Equal((true, false), (pages.companyInfoPanel.activeSelf, pages.rolePanel.activeSelf));
        // The company page puts the bottom offset back to -60, where the role page had it at 420.
        Assert.Equal(-60f, pages.GetComponent<RectTransform>().offsetMin.y);
    }

    /// <summary>
    /// Checks how the first-name field's highlight reacts as the field is selected, left empty and
    /// then filled.
    /// </summary>
    [Fact]
    public void SignUpFieldsShowWhenTheyAreSelectedAndThatTheyAreRequired()
    {
        TestHost.StartMain();
        TestHost.Run("press ShowSignUp", "wait");
        var field = TestHost.Find<UILoginManager>().firstNameField;
        var highlight = field.GetComponent<UIInputFieldHighlight>();
        // The selected and invalid colours must differ, or the checks below could not tell the two
        // states apart.
        Assert.NotEqual(highlight.selectedColour, highlight.invalidColour);

        // Clicked into, its underline takes the selected colour; left empty, it is marked required.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(field.gameObject);
        Assert.Equal(highlight.selectedColour, highlight.underline.color);
        // Deselecting while the text is still empty is what raises the Required error.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        Assert.Equal((highlight.invalidColour, highlight.invalidColour, "Required"), (highlight.underline.color, highlight.titleText.color, highlight.errorText.text));

        // Filled in, it is neutral again.
        TestHost.Run("set UILoginManager.firstNameField Ari");
        Assert.Equal((highlight.neutralColour, highlight.neutralColour, ""), (highlight.underline.color, highlight.titleText.color, highlight.errorText.text));
    }

    /// <summary>
    /// The first page is filled in full, but on the company page only the name is given.
    /// </summary>
    [Fact]
    public void CompanyPageMarksWhatIsMissingAndStays()
    {
        TestHost.StartMain();
        TestHost.Run("press ShowSignUp", "wait", "set UILoginManager.emailField pz-missing@harbour.example",
            "set UILoginManager.firstNameField Ari", "set UILoginManager.lastNameField Stone", "set UILoginManager.signUpPasswordField " + Pz.Password,
            "set UILoginManager.confirmPasswordField " + Pz.Password, "press OnSignUpContinueButton", "wait");
        var registration = TestHost.Find<UIRegistrationManager>();

        // Choosing index 2 and then 0 puts the dropdown back on its blank first option, so the
        // type counts as missing even though it was touched.
        TestHost.Run("set UIRegistrationManager.companyNameField \"Harbour Works\"", "set UIRegistrationManager.companyTypesDropdown 2",
            "set UIRegistrationManager.companyTypesDropdown 0", "press ConfirmInformation", "wait");

        // Only the name was filled, so its error term is empty while the address, postcode and
        // type read Required. The form stays on the company page.
        Assert.Equal("", registration.companyNameRequiredField.errorText.Term);
        Assert.Equal("Required", registration.companyAddressRequiredField.errorText.Term);
        Assert.Equal("Required", registration.copmanyPostcodeRequiredField.errorText.Term);
        Assert.Equal("Required", registration.companyTypesDropdown.GetComponent<UILoginRequiredField>().errorText.Term);
        Assert.True(registration.indexController.companyInfoPanel.activeSelf);
        Assert.False(registration.indexController.rolePanel.activeSelf);
    }

    [Fact]
    public void ResetRefusesWeakOrUnconfirmedPasswordsWithoutAskingAndAWrongKeyOffersToTryAgain()
    {
        TestHost.StartMain();
        var reset = TestHost.Find<UIResetPassword>();
        // The start opens the form for a reset link with this key.
        TestHost.Run("call UIManager.OnResetPassword no-such-key");
        // It hides the login tabs; a password typed starts masked and its button shows it.
        Assert.False(TestHost.Find<UILoginManager>().uiQuickStartWindowController.buttonsPanel.activeSelf);
        // The toggle switches the field from masked entry to Standard content.
        TestHost.Run("set UIResetPassword.newPasswordField harbour1", "press OnShowPasswordToggle");
        Assert.Equal(TMP_InputField.ContentType.Standard, reset.newPasswordField.contentType);
        // Each row holds the password, its confirmation, and whether each error is expected.
        // "harbour1" has only 8 characters, "harbourtide" has no digit, and "harbour12" against
        // "harbour21" passes the strength check but does not match.
        foreach (var (password, confirm, newError, confirmError) in new[]
        {
            ("harbour1", "harbour1", true, false),
            ("harbourtide", "harbourtide", true, false),
            ("harbour12", "harbour21", false, true),
        })
        {
            TestHost.Run("set UIResetPassword.newPasswordField " + password, "set UIResetPassword.confirmPasswordField " + confirm,
                "press OnSaveButton", "wait");
            Assert.Equal(newError ? "Please input minimum of 9 characters with at least 1 letter and number." : "", reset.newPasswordErrorText.Term);
            Assert.Equal(confirmError ? "The password and confirmation password do not match." : "", reset.confirmPasswordErrorText.Term);
            // Nothing was sent: a request with this key would have shown the failure.
            Assert.False(reset.resetPasswordFailurePanel.activeSelf);
            Assert.True(reset.resetPasswordPanel.activeSelf);
        }

        // A strong confirmed password with a key the server doesn't know: the failure, whose
        // button closes the form for the forgotten-password form.
        TestHost.Run("set UIResetPassword.newPasswordField Tide-Harbour-42", "set UIResetPassword.confirmPasswordField Tide-Harbour-42",
            "press OnSaveButton", "wait");
        Assert.True(reset.resetPasswordFailurePanel.activeSelf);
        // Try again deactivates the whole reset form and opens the forgotten-password panel
        // instead.
        TestHost.Run("press OnTryAgainButton", "wait");
        Assert.False(reset.gameObject.activeSelf);
        Assert.True(TestHost.Find<UILoginManager>().forgotPasswordPanel.activeSelf);
    }

    [Fact]
    public void VersionWithoutAnEnvironmentFadesInTheUpdateDialogueWithItsLink()
    {
        // The prod environment's Version is replaced for this test only. The DeepClone keeps the
        // original node so the finally block can put it back even if an assertion fails.
        var prod = TestHost.Server.Environments["prod"].AsObject();
        var version = prod["Version"].DeepClone();
        prod["Version"] = "0.9.9";
        try
        {
            // untilIdle is false so the start does not have to settle first, and the dialogue's
            // state is awaited explicitly instead.
            TestHost.StartMain(untilIdle: false);
            Assert.True(TestHost.WaitFor("UpdateDialogue"), "no UpdateDialogue state");
            var dialogue = TestHost.Find<UIUpdateDialogue>();
            // The link names the installer for 1.0.0, the app's own version, and not the
            // environment's 0.9.9.
            Assert.Equal("https://dorratec-installer.example/prod/setup-1.0.0.exe", dialogue.LinkBox.text);
            Assert.Equal(1f, dialogue.canvas.alpha);
            Assert.True(dialogue.canvas.interactable);
            // Run returns the logged output, and the press shows up there as an OpenURL call with
            // the same link.
            Assert.Contains("Application.OpenURL: https://dorratec-installer.example/prod/setup-1.0.0.exe", TestHost.Run("press LinkClicked"));
            // The pointer over the link underlines it, leaving it clears that.
            var link = dialogue.GetComponentInChildren<UnityEngine.EventSystems.EventTrigger>();
            // The trigger's handlers are called directly with null event data; the link is
            // underlined only while the pointer is over it.
            link.OnPointerEnter(null);
            Assert.Equal(FontStyles.Underline, dialogue.LinkBox.fontStyle);
            link.OnPointerExit(null);
            Assert.Equal(FontStyles.Normal, dialogue.LinkBox.fontStyle);

            // Leaving the state fades it out again.
            TestHost.Run("call StateManager.EnterStateTrigger Login", "wait");
            Assert.Equal(0f, dialogue.canvas.alpha);
            Assert.False(dialogue.canvas.blocksRaycasts);
        }
        finally
        {
            prod["Version"] = version;
        }
    }

    /// <summary>
    /// Only the feature list whose appId matches the running app is activated.
    /// </summary>
    [Fact]
    public void WhiteLabelFeaturesOfTheAppsIdTurnOn()
    {
        TestHost.StartMain();
        var ours = new GameObject("OurFeature");
        var theirs = new GameObject("TheirFeature");
        // Both objects start inactive, so only the manager's check can turn one on.
        ours.SetActive(false);
        theirs.SetActive(false);
        // The manager's list is replaced outright. The first entry carries the appId the running
        // app uses, as the assertions below show, and the second carries an appId it does not use.
        TestHost.Find<UIWhitelabelFeatureManager>().whitelabelFeatures = new System.Collections.Generic.List<WhitelabelFeatures>
        {
            new WhitelabelFeatures { appId = "standin-desktop-app", features = new System.Collections.Generic.List<GameObject> { ours } },
            new WhitelabelFeatures { appId = "another-app", features = new System.Collections.Generic.List<GameObject> { theirs } },
        };

        // The check is called directly instead of waiting for the start to run it.
        TestHost.Run("call UIWhitelabelFeatureManager.CheckForWhitelabelFeatures");

        Assert.True(ours.activeSelf);
        Assert.False(theirs.activeSelf);
    }
}
