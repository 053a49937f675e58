using System.Net.Http;
using System.Text.Json.Nodes;
using DORRATEC;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The login screen's P–Z jobs: the window resizing between its forms, the sign-up's company page,
/// the password reset from the e-mailed link, the update dialogue and the white-label features of
/// the start.
/// </summary>
public class UiPZLoginScreenTests
{
    [Fact]
    public void SignUpAndLoginButtonsResizeTheWindowToTheirForms()
    {
        Pz.Start();
        var login = Pz.Find<UILoginManager>();
        var window = login.uiQuickStartWindowController.GetComponent<RectTransform>();

        Pz.Run("call UIQuickStartWindowController.ShowSignUp", "wait");
        Assert.Equal(720f, window.sizeDelta.y);
        Assert.True(login.signUpPanel.activeSelf);
        Assert.False(login.loginPanel.activeSelf);
        Assert.False(login.uiQuickStartWindowController.buttonsPanel.activeSelf);

        Pz.Run("set UILoginManager.usernameField " + TestHost.User, "call UIQuickStartWindowController.ShowForgotPassword", "wait");
        Assert.Equal(920f, window.sizeDelta.y);
        Assert.True(login.forgotPasswordPanel.activeSelf);
        Assert.Equal(TestHost.User, login.forgotPasswordEmailField.text);
        Assert.False(login.signUpPanel.activeSelf);

        Pz.Run("call UIQuickStartWindowController.ShowSignUp", "wait", "call UIQuickStartWindowController.ShowLogin", "wait");
        Assert.Equal(920f, window.sizeDelta.y);
        Assert.True(login.loginPanel.activeSelf);
        Assert.True(login.uiQuickStartWindowController.buttonsPanel.activeSelf);
        Assert.False(login.signUpPanel.activeSelf);
    }

    [Fact]
    public void ResetLinkSavesAStrongConfirmedPassword()
    {
        string email = Pz.NewAccount();
        Pz.Send(HttpMethod.Post, "/forgotpassword", new JsonObject { ["email"] = email }, null);
        Pz.Start();

        Pz.Run("call UIManager.OnResetPassword " + Pz.Key(email),
            "set UIResetPassword.newPasswordField Tide-Harbour-42",
            "set UIResetPassword.confirmPasswordField Tide-Harbour-42",
            "call UIResetPassword.OnSaveButton", "wait");

        var reset = Pz.Find<UIResetPassword>();
        Assert.False(reset.loginButtons.activeSelf);
        Assert.True(reset.resetPasswordSuccessfulPanel.activeSelf);
        Assert.False(reset.resetPasswordFailurePanel.activeSelf);
        Assert.False(reset.resetPasswordPanel.activeSelf);
        Assert.Equal("Tide-Harbour-42", TestHost.Server.Accounts[email].Password);
    }

    [Fact]
    public void ResetRefusesShortLetterOnlyOrUnconfirmedPasswordsWithoutAsking()
    {
        Pz.Start();
        var reset = Pz.Find<UIResetPassword>();
        Pz.Run("call UIManager.OnResetPassword no-such-key");
        foreach (var (password, confirm, newError, confirmError) in new[]
        {
            ("harbour1", "harbour1", true, false),
            ("harbourtide", "harbourtide", true, false),
            ("harbour12", "harbour21", false, true),
        })
        {
            Pz.Run("set UIResetPassword.newPasswordField " + password, "set UIResetPassword.confirmPasswordField " + confirm,
                "call UIResetPassword.OnSaveButton", "wait");
            Assert.Equal(newError ? "Please input minimum of 9 characters with at least 1 letter and number." : "", reset.newPasswordErrorText.Term);
            Assert.Equal(confirmError ? "The password and confirmation password do not match." : "", reset.confirmPasswordErrorText.Term);
            // Nothing was sent: a request with this key would have shown the failure.
            Assert.False(reset.resetPasswordFailurePanel.activeSelf);
            Assert.True(reset.resetPasswordPanel.activeSelf);
        }
    }

    [Fact]
    public void WhiteLabelFeaturesOfTheAppsIdTurnOn()
    {
        Pz.Start();
        var ours = new GameObject("OurFeature");
        var theirs = new GameObject("TheirFeature");
        ours.SetActive(false);
        theirs.SetActive(false);
        Pz.Find<UIWhitelabelFeatureManager>().whitelabelFeatures = new System.Collections.Generic.List<WhitelabelFeatures>
        {
            new WhitelabelFeatures { appId = "standin-desktop-app", features = new System.Collections.Generic.List<GameObject> { ours } },
            new WhitelabelFeatures { appId = "another-app", features = new System.Collections.Generic.List<GameObject> { theirs } },
        };

        Pz.Run("call UIWhitelabelFeatureManager.CheckForWhitelabelFeatures");

        Assert.True(ours.activeSelf);
        Assert.False(theirs.activeSelf);
    }
}
