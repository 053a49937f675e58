/*
 * Starts the application through TestHost and checks its launch links, login screen jobs, guest
 * entry and state machine against the test server. Launch takes a URL and a list of console
 * commands and returns their output; each get or call result is printed on its own line, so
 * assertions look for newline-separated runs in command order. Shell.Account creates server
 * accounts whose verified flag, password and keys the tests read back after the app has acted.
 * Link percent-encodes the slashes of each path it carries as %2F.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using DORRATEC;
using UnityEngine;
using Xunit;

/// <summary>
/// The application's start and its launch links, the login screen's jobs, the load after login and
/// the state machine, through the main scene and the host loop against the server stand-in.
/// </summary>
public class StartJobTests
{
    /// <summary>
    /// Builds a launch URL for the app's scheme with the given query.
    /// </summary>
    static string Link(string query) => "visualspecbuilder://load?" + query;

    /// <summary>
    /// Only '@' is percent-encoded, which is enough for the addresses used here.
    /// </summary>
    static string Encoded(string email) => email.Replace("@", "%40");

    [Fact]
    public void ATokenLinkWithoutASpecSignsInToTheSpecList()
    {
        var spec = MainSceneTests.Seed.Spec(TestHost.Unique("Token Room"));
        var user = TestHost.Server.Users[1001];

        // An empty specId leaves the app on the spec list after sign-in rather than opening a
        // room.
        string output = TestHost.Launch(Link("token=" + spec.Token + "&specId="), "wait",
            "call StateManager.isCurrentState SpecSelection", "get UIUserSettingsManager.nameText", "get UIUserSettingsManager.emailText",
            "get DorratecApplication.userLocation.country.value");

        Assert.Contains("STATE ENTER: <color=#1874cd>SpecSelection</color>", output);
        // The four outputs come in command order: the state check, the user's full name, the email
        // and the location's country.
        Assert.Contains($"\nTrue\n{user["firstName"]} {user["lastName"]}\n{TestHost.User}\nCanada\n", output);
    }

    [Fact]
    public void KeyLinksOpenThePasswordResetOrCompleteTheRegistration()
    {
        // The reset form saves through its button; its log-in button goes back to the login form.
        var forgetful = Shell.Account(true, resetKey: Guid.NewGuid().ToString("N"));
        // The link path is resetpassword/email/key, with the slashes and '@' encoded.
        string reset = TestHost.Launch(Link("resetpassword%2F" + Encoded(forgetful.Email) + "%2F" + forgetful.ResetKey), "wait",
            "set UIResetPassword.newPasswordField New-Pass-77", "set UIResetPassword.confirmPasswordField New-Pass-77",
            "press OnSaveButton", "wait",
            "get UIResetPassword.gameObject.activeSelf", "get UIResetPassword.resetPasswordSuccessfulPanel.activeSelf",
            "press OnLogInButton", "wait", "get UIResetPassword.gameObject.activeSelf", "get UILoginManager.loginPanel.activeSelf");
        // In order: the form is open, the success panel shows, the form has closed after the
        // log-in button, and the login panel is up.
        Assert.Contains("\nTrue\nTrue\nFalse\nTrue\n", reset);
        // The server account's password now holds the new value.
        Assert.Equal("New-Pass-77", forgetful.Password);

        var registered = Shell.Account(false, activationKey: Guid.NewGuid().ToString("N"));
        // An activation link has the form login/key/email.
        string complete = TestHost.Launch(Link("login%2F" + registered.ActivationKey + "%2F" + Encoded(registered.Email)), "wait",
            "get UICompletedRegistration.registrationSuccessfulPanel.activeSelf", "call StateManager.isCurrentState Login",
            "press OnContinueButton", "get UICompletedRegistration.gameObject.activeSelf");
        // The success panel shows, the state is Login, and the form closes after continue.
        Assert.Contains("\nTrue\nTrue\nFalse\n", complete);
        Assert.True(registered.Verified);

        // A key the server doesn't know: the failure shows and the account stays inactive.
        var unregistered = Shell.Account(false, activationKey: Guid.NewGuid().ToString("N"));
        string failed = TestHost.Launch(Link("login%2Fno-such-key%2F" + Encoded(unregistered.Email)), "wait",
            "get UICompletedRegistration.registrationFailurePanel.activeSelf", "get UICompletedRegistration.registrationSuccessfulPanel.activeSelf");
        Assert.Contains("\nTrue\nFalse\n", failed);
        // The unknown key leaves the account unverified on the server.
        Assert.False(unregistered.Verified);
    }

    [Fact]
    public void CollaborationLinksFillInTheLoginOrTheSignUpPage()
    {
        // Creates a blank project through the API and reads its id from the response's project
        // array.
        string project = TestHost.Api(HttpMethod.Post, "/project/blank-spec", new JsonObject { ["name"] = "Shared Tower" })["project"]["project"][0]["id"].ToString();
        // A collaboration link combines the collaborator's email and a project detail path in one
        // query.
        string login = TestHost.Launch(Link("login%2Fcollab=" + Encoded(TestHost.User) + "&projectDetail%2Fproject%2F" + project), "wait",
            "get UILoginManager.usernameField",
            "set UILoginManager.passwordField " + TestHost.Password, "press OnLoginButton", "wait",
            "get UISpecSelectionManager.projectTabList.0.tabSearchId");
        // The username field is filled from the link, and after login the first project tab
        // searches for the linked project.
        Assert.Contains("\n" + TestHost.User + "\n", login);
        Assert.Contains("\n" + project + "\n", login);

        string signUp = TestHost.Launch(Link("signup%2Fcollab=" + Encoded("new.partner@example.test")), "wait",
            "get UILoginManager.signUpPanel.activeSelf", "get UILoginManager.emailField");
        // The sign-up link opens the sign-up panel with the email already filled in.
        Assert.Contains("\nTrue\nnew.partner@example.test\n", signUp);
    }

    [Fact]
    public void AGuestEntersWithTheAppsTokenOpensADemoRoomAndClosesTheSignInPopup()
    {
        string demo = TestHost.Unique("Demo Lobby");
        // Seeds a demo spec and its room under the guest account so the explore screen lists it.
        long spec = Seed.Spec(demo, TestHost.Guest);
        Seed.Room(spec, TestHost.Guest);
        TestHost.StartMain();
        TestHost.Run("press OnGuestLoginButton", "wait");

        Assert.True(TestHost.WaitFor("ExploreDorratecNavigation"), "no ExploreDorratecNavigation state");
        Assert.True(DorratecApplication.IsGuest);
        Assert.Equal("Guest User", TestHost.Find<UIUserSettingsManager>().nameText.text);
        // A guest has no location, so the country id stays 0.
        Assert.Equal(0, TestHost.Find<DorratecApplication>().userLocation.country.id);

        var tiles = TestHost.Find<UIExploreDorratec>().LayoutContentContainer.GetComponentsInChildren<UILayoutType>();
        // The dialogue's continue button (the closed warning popup's is not shown).
        TestHost.Run($"press \"Layout(Clone)\" {Array.FindIndex(tiles, l => l.label.text == demo)}", "press OnContinueButtonClicked");
        Assert.True(TestHost.WaitFor("RoomEdit3D"), "no RoomEdit3D state");
        Assert.Equal(demo, SpecBuilder.Instance.currentSpec.name);

        // What only an account may do asks the guest to sign in; the popup's button closes it. The
        // downloads don't open.
        var popup = TestHost.Find<UIGuestLogin>().canvas;
        // Account-only actions raise the sign-in popup instead of acting.
        TestHost.Run("press ChangePasswordButton", "press OnSaveNewPasswordButton");
        Assert.Equal((1f, true), (popup.alpha, popup.blocksRaycasts));
        TestHost.Run("press ClosePopUp");
        Assert.Equal((0f, false), (popup.alpha, popup.blocksRaycasts));
        TestHost.Run("press ShowPannel", "wait");
        // The downloads press leaves the popup shown, and the state check prints "False".
        Assert.Equal((1f, "False\n"), (popup.alpha, TestHost.Run("call StateManager.isCurrentState DownloadPanel")));
    }

    [Fact]
    public void SignUpNamesWhatIsMissingOrWrongBeforeTheCompanyPage()
    {
        var inactive = Shell.Account(false, activationKey: "k");
        TestHost.StartMain();
        var login = TestHost.Find<UILoginManager>();
        TestHost.Run("press ShowLogin", "wait", "press ShowSignUp", "wait");
        // Fills every sign-up field, presses continue and returns the error text's term, which is
        // empty when nothing is wrong.
        string Continue(string email, string first, string password, string confirm)
        {
            TestHost.Run("set UILoginManager.emailField " + email, "set UILoginManager.firstNameField " + first, "set UILoginManager.lastNameField Byron",
                "set UILoginManager.signUpPasswordField " + password, "set UILoginManager.confirmPasswordField " + confirm,
                "press OnSignUpContinueButton", "wait");
            return TestHost.Find<UILoginManager>().signUpErrorText.Term;
        }

        // A quoted empty string sets an empty first name, which is reported as required.
        Assert.Equal("Required", Continue("ada@example.test", "\"\"", "Pass-12345", "Pass-12345"));
        // "Pass-123" has 8 characters, one short of the minimum of 9; "Pass-word" below is long
        // enough but has no digit.
        Assert.Equal("Please input minimum of 9 characters with at least 1 letter and number.", Continue("ada@example.test", "Ada", "Pass-123", "Pass-123"));
        Assert.Equal("Please input minimum of 9 characters with at least 1 letter and number.", Continue("ada@example.test", "Ada", "Pass-word", "Pass-word"));
        Assert.Equal("The password and confirmation password do not match.", Continue("ada@example.test", "Ada", "Pass-12345", "Pass-12346"));
        Assert.Equal("An account with this email already exists.", Continue(TestHost.User, "Ada", "Pass-12345", "Pass-12345"));
        // An existing but inactive account produces no error text; the inactive-account panel
        // opens instead of the registration page.
        Assert.Equal("", Continue(inactive.Email, "Ada", "Pass-12345", "Pass-12345"));
        Assert.True(login.inactiveAccountPanel.activeSelf);
        Assert.False(login.registrationPanel.activeSelf);
    }

    [Fact]
    public void AForgottenPasswordMailsAResetKeyToTheAddressTypedInTheLogInTab()
    {
        var account = Shell.Account(true);
        TestHost.StartMain();
        var login = TestHost.Find<UILoginManager>();
        // The Log in tab brings the window to its login height first.
        TestHost.Run("press ShowLogin", "wait", "set UILoginManager.usernameField " + account.Email, "press ShowForgotPassword", "wait");
        Assert.Equal((true, account.Email), (login.forgotPasswordPanel.activeSelf, login.forgotPasswordEmailField.text));

        TestHost.Run("press OnSendForgotPasswordButton", "wait");

        Assert.True(login.forgotPasswordSentPanel.activeSelf);
        // The mail goes to the account's address and its body carries that account's reset key.
        Assert.Contains(TestHost.Server.Outbox, m => m.To == account.Email && m.Body == "key=" + account.ResetKey);
    }

    [Fact]
    public void ARefusedLoginShowsTheErrorOrOffersToResendTheActivation()
    {
        var inactive = Shell.Account(false, activationKey: Guid.NewGuid().ToString("N"));
        TestHost.StartMain();
        var login = TestHost.Find<UILoginManager>();

        TestHost.LogIn(TestHost.User, "not-the-password", succeeds: false);
        // A wrong password shows the error panel only, and the app stays in Login.
        Assert.Equal((true, false), (login.loginErrorPanel.activeSelf, login.inactiveAccountPanel.activeSelf));
        Assert.True(TestHost.WaitFor("Login"));

        TestHost.LogIn(inactive.Email, inactive.Password, succeeds: false);
        Assert.Equal((false, true), (login.loginErrorPanel.activeSelf, login.inactiveAccountPanel.activeSelf));
        TestHost.Run("press OnResendActivationButton", "wait");

        Assert.Equal((false, true), (login.inactiveAccountPanel.activeSelf, login.activationSentPanel.activeSelf));
        Assert.Contains(TestHost.Server.Outbox, m => m.To == inactive.Email && m.Body == "key=" + inactive.ActivationKey);
        // The login button is usable again after both refusals.
        Assert.True(login.loginButton.interactable);
    }

    [Fact]
    public void TheLoginWindowsSignUpAndLoginButtonsEnterTheirTabsStates()
    {
        TestHost.StartMain();

        TestHost.Run("press ShowLogin");
        Assert.True(TestHost.WaitFor("LoginTab"));
        TestHost.Run("press ShowSignUp");
        Assert.True(TestHost.WaitFor("SignUpTab"));
    }

    [Fact]
    public void StatesAreEnteredByNameAndBoolAndTheirListenersHearEnterAndExit()
    {
        TestHost.StartMain();
        var events = TestHost.Find<EventManager>();
        // Finds the one state name the machine reports as current; Single throws if none or
        // several match.
        string Current() => Enum.GetNames(typeof(DORRATECState)).Single(s => StateManager.Instance.isCurrentState(Enum.Parse<DORRATECState>(s)));

        // Asking for the state it is in leaves no trigger behind to pull it back later.
        TestHost.Run("call StateChanger.EnterStateTrigger Login", "call StateChanger.EnterStateTrigger LoginTab", "wait 0.5");
        Assert.Equal("LoginTab", Current());

        // Code's subscribers and the scene's listeners hear it: the first-person view mutes the
        // mouse and slides the left menu away, leaving it undoes both.
        var menu = TestHost.Find<MainScreenController>().leftMenu;
        TestHost.Run("call StateChanger.EnterStateTrigger FirstPersonView", "wait 1");
        // First-person view turns player interaction off and slides the left menu to x = -200.
        Assert.Equal(("FirstPersonView", false, -200f), (Current(), events.PlayerInteractionEnabled, menu.anchoredPosition.x));
        TestHost.Run("call StateChanger.EnableStateBool UserSettingsMenu", "wait 1");
        // The settings bool turns interaction back on and brings the menu to x = 200.
        Assert.Equal(("UserSettingsMenu", true, 200f), (Current(), events.PlayerInteractionEnabled, menu.anchoredPosition.x));
        TestHost.Run("call StateChanger.DisableStateBool UserSettingsMenu", "wait 0.5");
        // Clearing the bool returns the machine to the first-person view.
        Assert.Equal("FirstPersonView", Current());

        // A name that is no state takes the machine back to Init.
        TestHost.Run("call StateChanger.EnterStateTrigger Nowhere", "wait 0.5");
        // An unknown state name sends the machine to Init.
        Assert.Equal("Init", Current());
    }
}
