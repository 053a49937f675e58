using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using DORRATEC;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The login screen's P–Z jobs: the window resizing between its forms, the sign-up page's field
/// highlights, the sign-up's company page, the password reset from the e-mailed link, the update dialogue and the white-label features of
/// the start.
/// </summary>
public class UiPZLoginScreenTests
{
    [Fact]
    public void SignUpAndLoginButtonsResizeTheWindowToTheirForms()
    {
        TestHost.StartMain();
        var login = TestHost.Find<UILoginManager>();
        var window = login.uiQuickStartWindowController.GetComponent<RectTransform>();

        TestHost.Run("call UIQuickStartWindowController.ShowSignUp", "wait");
        Assert.Equal(720f, window.sizeDelta.y);
        Assert.True(login.signUpPanel.activeSelf);
        Assert.False(login.loginPanel.activeSelf);
        Assert.False(login.uiQuickStartWindowController.buttonsPanel.activeSelf);

        TestHost.Run("set UILoginManager.usernameField " + TestHost.User, "call UIQuickStartWindowController.ShowForgotPassword", "wait");
        Assert.Equal(920f, window.sizeDelta.y);
        Assert.True(login.forgotPasswordPanel.activeSelf);
        Assert.Equal(TestHost.User, login.forgotPasswordEmailField.text);
        Assert.False(login.signUpPanel.activeSelf);

        TestHost.Run("call UIQuickStartWindowController.ShowSignUp", "wait", "call UIQuickStartWindowController.ShowLogin", "wait");
        Assert.Equal(920f, window.sizeDelta.y);
        Assert.True(login.loginPanel.activeSelf);
        Assert.True(login.uiQuickStartWindowController.buttonsPanel.activeSelf);
        Assert.False(login.signUpPanel.activeSelf);
    }

    [Fact]
    public void CompanyPageHandsTheCompanyToTheSignedUpAccount()
    {
        TestHost.StartMain();
        string email = "pz-" + System.Guid.NewGuid().ToString("N").Substring(0, 8) + "@harbour.example";
        int events = TestHost.Server.AnalyticsEvents.Count;
        TestHost.Run("call UIQuickStartWindowController.ShowSignUp", "wait", "set UILoginManager.emailField " + email,
            "set UILoginManager.firstNameField Ari", "set UILoginManager.lastNameField Stone", "set UILoginManager.signUpPasswordField " + Pz.Password,
            "set UILoginManager.confirmPasswordField " + Pz.Password, "call UILoginManager.OnSignUpContinueButton", "wait");
        var registration = TestHost.Find<UIRegistrationManager>();
        Assert.Equal(new[] { "", "Architect", "Interior Designer", "Contractor", "Facility Manager" }, registration.companyTypesDropdown.options.Select(o => o.text));

        TestHost.Run("set UIRegistrationManager.companyNameField \"Harbour Works\"", "set UIRegistrationManager.companyAddressField \"12 Quay Street\"",
            "set UIRegistrationManager.companyPostcodeField \"M5J 2N8\"", "set UIRegistrationManager.companyTypesDropdown \"Interior Designer\"",
            "set UIRegistrationManager.locationInfo.countriesDropdownListToggle true", "wait");
        Row(registration.locationInfo.countryItemListTransform, "Canada").SetSelectedCountry();
        TestHost.Run("wait");
        Row(registration.locationInfo.stateItemListTransform, "Ontario").SetSelectedState();
        TestHost.Run("wait");
        Row(registration.locationInfo.cityItemListTransform, "Toronto").SetSelectedCity();
        TestHost.Run("call UIRegistrationManager.ConfirmInformation", "wait");
        Assert.True(registration.indexController.rolePanel.activeSelf);
        Assert.False(registration.indexController.companyInfoPanel.activeSelf);
        Assert.Equal(420f, registration.indexController.GetComponent<RectTransform>().offsetMin.y);

        TestHost.Run("call UILoginManager.OnSignUpButton", "wait");
        var account = TestHost.Server.Accounts[email];
        var office = TestHost.Server.Offices[TestHost.Server.UserOffice[account.UserId]];
        Assert.Equal(("Harbour Works", "12 Quay Street", "M5J 2N8"), ((string)office["officeName"], (string)office["address1"], (string)office["postalZip"]));
        Assert.Equal(("Canada", "Ontario", "Toronto"), ((string)office["location"]["country"]["value"], (string)office["location"]["province"]["value"], (string)office["location"]["city"]["value"]));
        var recorded = TestHost.Server.AnalyticsEvents.Skip(events).Select(e => (string)e["event_type"]).ToList();
        Assert.Contains("Step 2 - Organization type", recorded);
        Assert.Contains("Sign Up - Step 3", recorded);
        // The sign-up's success shows and is counted.
        Assert.True(TestHost.Find<UILoginManager>().signUpSuccessfulPanel.activeSelf);
        Assert.Contains("Sign Up - Complete", recorded);
    }

    [Fact]
    public void SignUpFieldsShowWhenTheyAreSelectedAndThatTheyAreRequired()
    {
        TestHost.StartMain();
        TestHost.Run("call UIQuickStartWindowController.ShowSignUp", "wait");
        var field = TestHost.Find<UILoginManager>().firstNameField;
        var highlight = field.GetComponent<UIInputFieldHighlight>();
        Assert.NotEqual(highlight.selectedColour, highlight.invalidColour);

        // Clicked into, its underline takes the selected colour; left empty, it is marked required.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(field.gameObject);
        Assert.Equal(highlight.selectedColour, highlight.underline.color);
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        Assert.Equal((highlight.invalidColour, highlight.invalidColour, "Required"), (highlight.underline.color, highlight.titleText.color, highlight.errorText.text));

        // Filled in, it is neutral again.
        TestHost.Run("set UILoginManager.firstNameField Ari");
        Assert.Equal((highlight.neutralColour, highlight.neutralColour, ""), (highlight.underline.color, highlight.titleText.color, highlight.errorText.text));
    }

    [Fact]
    public void CompanyPageMarksWhatIsMissingAndStays()
    {
        TestHost.StartMain();
        TestHost.Run("call UIQuickStartWindowController.ShowSignUp", "wait", "set UILoginManager.emailField pz-missing@harbour.example",
            "set UILoginManager.firstNameField Ari", "set UILoginManager.lastNameField Stone", "set UILoginManager.signUpPasswordField " + Pz.Password,
            "set UILoginManager.confirmPasswordField " + Pz.Password, "call UILoginManager.OnSignUpContinueButton", "wait");
        var registration = TestHost.Find<UIRegistrationManager>();

        TestHost.Run("set UIRegistrationManager.companyNameField \"Harbour Works\"", "set UIRegistrationManager.companyTypesDropdown 2",
            "set UIRegistrationManager.companyTypesDropdown 0", "call UIRegistrationManager.ConfirmInformation", "wait");

        Assert.Equal("", registration.companyNameRequiredField.errorText.Term);
        Assert.Equal("Required", registration.companyAddressRequiredField.errorText.Term);
        Assert.Equal("Required", registration.copmanyPostcodeRequiredField.errorText.Term);
        Assert.Equal("Required", registration.companyTypesDropdown.GetComponent<UILoginRequiredField>().errorText.Term);
        Assert.True(registration.indexController.companyInfoPanel.activeSelf);
        Assert.False(registration.indexController.rolePanel.activeSelf);
    }

    static UIRegistrationListItem Row(Transform list, string name) =>
        list.GetComponentsInChildren<UIRegistrationListItem>().First(row => row.listItemName.text == name);

    [Fact]
    public void ResetLinkSavesAStrongConfirmedPassword()
    {
        string email = Pz.NewAccount();
        TestHost.Api(HttpMethod.Post, "/forgotpassword", new JsonObject { ["email"] = email }, null);
        TestHost.StartMain();

        TestHost.Run("call UIManager.OnResetPassword " + Pz.Key(email),
            "set UIResetPassword.newPasswordField Tide-Harbour-42",
            "set UIResetPassword.confirmPasswordField Tide-Harbour-42",
            "call UIResetPassword.OnSaveButton", "wait");

        var reset = TestHost.Find<UIResetPassword>();
        Assert.False(reset.loginButtons.activeSelf);
        Assert.True(reset.resetPasswordSuccessfulPanel.activeSelf);
        Assert.False(reset.resetPasswordFailurePanel.activeSelf);
        Assert.False(reset.resetPasswordPanel.activeSelf);
        Assert.Equal("Tide-Harbour-42", TestHost.Server.Accounts[email].Password);
    }

    [Fact]
    public void ResetRefusesShortLetterOnlyOrUnconfirmedPasswordsWithoutAsking()
    {
        TestHost.StartMain();
        var reset = TestHost.Find<UIResetPassword>();
        TestHost.Run("call UIManager.OnResetPassword no-such-key");
        foreach (var (password, confirm, newError, confirmError) in new[]
        {
            ("harbour1", "harbour1", true, false),
            ("harbourtide", "harbourtide", true, false),
            ("harbour12", "harbour21", false, true),
        })
        {
            TestHost.Run("set UIResetPassword.newPasswordField " + password, "set UIResetPassword.confirmPasswordField " + confirm,
                "call UIResetPassword.OnSaveButton", "wait");
            Assert.Equal(newError ? "Please input minimum of 9 characters with at least 1 letter and number." : "", reset.newPasswordErrorText.Term);
            Assert.Equal(confirmError ? "The password and confirmation password do not match." : "", reset.confirmPasswordErrorText.Term);
            // Nothing was sent: a request with this key would have shown the failure.
            Assert.False(reset.resetPasswordFailurePanel.activeSelf);
            Assert.True(reset.resetPasswordPanel.activeSelf);
        }
    }

    [Fact]
    public void VersionWithoutAnEnvironmentFadesInTheUpdateDialogueWithItsLink()
    {
        var prod = TestHost.Server.Environments["prod"].AsObject();
        var version = prod["Version"].DeepClone();
        prod["Version"] = "0.9.9";
        try
        {
            TestHost.StartMain(untilIdle: false);
            Assert.True(TestHost.WaitFor("UpdateDialogue"), "no UpdateDialogue state");
            var dialogue = TestHost.Find<UIUpdateDialogue>();
            Assert.Equal("https://dorratec-installer.example/prod/setup-1.0.0.exe", dialogue.LinkBox.text);
            Assert.Equal(1f, dialogue.canvas.alpha);
            Assert.True(dialogue.canvas.interactable);
            Assert.Contains("Application.OpenURL: https://dorratec-installer.example/prod/setup-1.0.0.exe", TestHost.Run("call UIUpdateDialogue.LinkClicked"));
            TestHost.Run("call UIUpdateDialogue.OnHoverLink");
            Assert.Equal(FontStyles.Underline, dialogue.LinkBox.fontStyle);
            TestHost.Run("call UIUpdateDialogue.onExitHoverLink");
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

    [Fact]
    public void WhiteLabelFeaturesOfTheAppsIdTurnOn()
    {
        TestHost.StartMain();
        var ours = new GameObject("OurFeature");
        var theirs = new GameObject("TheirFeature");
        ours.SetActive(false);
        theirs.SetActive(false);
        TestHost.Find<UIWhitelabelFeatureManager>().whitelabelFeatures = new System.Collections.Generic.List<WhitelabelFeatures>
        {
            new WhitelabelFeatures { appId = "standin-desktop-app", features = new System.Collections.Generic.List<GameObject> { ours } },
            new WhitelabelFeatures { appId = "another-app", features = new System.Collections.Generic.List<GameObject> { theirs } },
        };

        TestHost.Run("call UIWhitelabelFeatureManager.CheckForWhitelabelFeatures");

        Assert.True(ours.activeSelf);
        Assert.False(theirs.activeSelf);
    }
}
