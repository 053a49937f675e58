/*
 * Calls RemoteDataService and ApiConfig directly on a scene made by Net.Scene and awaits each task
 * with TestHost.Await. Each test checks both the returned values and the test server's records.
 * Net.Scene(login: false) gives a service that has not signed in. Login returns 0 on success and 1
 * when the credentials are refused. Mail-based flows read their key from the newest outbox message
 * to the address, and tests that change apps, environments or users restore them in finally
 * blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using DORRATEC;
using DORRATEC.NetworkService;
using UnityEngine;
using Xunit;
using static UILoginManager;

/// <summary>The start's config and the account jobs of RemoteDataService against the server stand-in.</summary>
public class AccountJobTests
{
    /// <summary>
    /// Builds a new address on each call from the first eight hex digits of a new Guid, so sign-ups
    /// do not collide with existing accounts.
    /// </summary>
    static string NewEmail() => "user-" + Guid.NewGuid().ToString("N")[..8] + "@example.test";

    /// <summary>
    /// Returns the trimmed text after "key=" in the newest mail to the address; Last throws if no
    /// mail was sent there.
    /// </summary>
    static string MailedKey(string email) => TestHost.Server.Outbox.Last(m => m.To == email).Body.Split("key=")[1].Trim();

    [Fact]
    public void ConfigPicksTheVersionsEnvironmentThenSetsAppTokenMaterialsLogoAndPalette()
    {
        var rds = Net.Scene(login: false);
        string saved = Path.Combine(Application.persistentDataPath, "LastEnvConfig.json");
        // Removing the saved environment file and both logos first shows that the config call
        // writes and loads them itself.
        File.Delete(saved);
        WhiteLabelConfig.logo = WhiteLabelConfig.logoWhite = null;

        TestHost.Await(ApiConfig.GetLocalConfig());

        Assert.Contains("\"prod\"", File.ReadAllText(saved));
        Assert.Equal("https://auth-service.prod.service-api.example/login", ApiConfig.API_AUTH_LOGIN);
        Assert.Equal(("standin-desktop-app", "prod"), (ApiConfig.APP_ID, ApiConfig.GetCurrentEnvironment()));
        // GetAccessTokenAsync(true) returns an app token: its server session is not a user's.
        Assert.False(TestHost.Server.Sessions[TestHost.Await(rds.GetAccessTokenAsync(true))].IsUser);
        var materials = rds.GetComponent<AssetCache>().materialMemoryCache;
        // Both key lists are sorted, so only the set of names matters; each material is named
        // after its key.
        Assert.Equal(Net.Materials.OrderBy(n => n), materials.Keys.OrderBy(n => n));
        Assert.All(materials, m => Assert.Equal(m.Key, m.Value.name));
        Assert.Equal((256, 64), (WhiteLabelConfig.logo.width, WhiteLabelConfig.logo.height));
        Assert.NotNull(WhiteLabelConfig.logoWhite);
        Assert.True(ColorUtility.TryParseHtmlString("#1F6FB2", out var primary));
        Assert.Equal(primary, WhiteLabelConfig.GetColor(("primary", "main")));
    }

    [Fact]
    public void ARefusedConfigRequiresAnUpdateFromTheProdLinkOrElseTheSavedEnvironments()
    {
        var rds = Net.Scene(login: false);
        var app = TestHost.Server.Apps.Single(a => (string)a["appId"] == "standin-desktop-app");
        var prod = TestHost.Server.Environments["prod"];
        var saved = prod.DeepClone();
        var dialogue = UIUpdateDialogue.Instance;
        // With the app's id renamed, the server refuses the config and the update dialogue opens
        // with the prod installer link, at alpha 1 and interactable.
        app["appId"] = "retired-desktop-app";
        try
        {
            TestHost.Await(ApiConfig.GetLocalConfig());
            Assert.Equal(("https://dorratec-installer.example/prod/setup-1.0.0.exe", 1f, true), (dialogue.LinkBox.text, dialogue.canvas.alpha, dialogue.canvas.interactable));

            // No prod link for the app's domain: the installer of the environment saved in LastEnvConfig.json.
            prod["links"][0]["DORRATECWebDomain"] = "portal.specportal.example";
            // With the domain changed, the link comes from the environment saved in
            // LastEnvConfig.json, and that file now holds the full installer link.
            prod["StandaloneInstallerDownloadLink"] = "https://dorratec-installer.example/prod/setup-1.0.0-full.exe";
            TestHost.Await(ApiConfig.GetLocalConfig());
            Assert.Contains("setup-1.0.0-full.exe", File.ReadAllText(Path.Combine(Application.persistentDataPath, "LastEnvConfig.json")));
            Assert.Equal("https://dorratec-installer.example/prod/setup-1.0.0-full.exe", dialogue.LinkBox.text);
        }
        finally
        {
            // Restores the app id and swaps back the prod environment cloned before the changes.
            app["appId"] = "standin-desktop-app";
            TestHost.Server.Environments["prod"] = saved;
        }
    }

    [Fact]
    public void LoginGetsAUserTokenWhoseCheckFillsTheProfile()
    {
        var rds = Net.Scene(login: false);
        // Login returns 1 for a wrong password and 0 for the right one.
        Assert.Equal(1, TestHost.Await(rds.Login(TestHost.User, "not-the-password")));
        Assert.Equal(0, TestHost.Await(rds.Login(TestHost.User, TestHost.Password)));
        string token = TestHost.Await(rds.GetAccessTokenAsync());
        Assert.Equal(1001, TestHost.Server.Sessions[token].UserId);

        // A token from the command line: the check alone fills the profile.
        rds = Net.Scene(login: false);
        // A fresh scene gets only the token. Checking it through GetOfficeIdAsync returns office
        // 101 and fills the user id, email and names without a login.
        rds.SetAccessToken(token);
        Assert.Equal(101, TestHost.Await(rds.GetOfficeIdAsync()));
        Assert.Equal((1001L, TestHost.User), (rds.GetUserId(), rds.GetEmail()));
        Assert.Equal(((string)TestHost.Server.Users[1001]["firstName"], (string)TestHost.Server.Users[1001]["lastName"]), (rds.GetGivenName(), rds.GetFamilyName()));
    }

    [Fact]
    public void WithNoTokenCachedTheStoredCredentialsLogInAgain()
    {
        var rds = Net.Scene();
        string first = TestHost.Await(rds.GetAccessTokenAsync());
        // Clearing the cached token makes the next request log in again with the stored
        // credentials, which gives a new user session for 1001.
        rds.SetAccessToken(null);
        string second = TestHost.Await(rds.GetAccessTokenAsync());
        Assert.NotEqual(first, second);
        Assert.Equal((true, 1001L), (TestHost.Server.Sessions[second].IsUser, TestHost.Server.Sessions[second].UserId));
    }

    [Fact]
    public void SignUpMakesAnInactiveAccountThatTheMailedKeyActivates()
    {
        var rds = Net.Scene(login: false);
        string email = NewEmail();
        // The email goes from unique before sign-up, to inactive after it, to active once the
        // mailed key completes registration.
        Assert.Equal(EmailStatus.unique, TestHost.Await(rds.DoesEmailExist(email)));

        Assert.True(TestHost.Await(rds.TrySignUp(new SignUp { email = email, password = "Pass-1234", confirmPassword = "Pass-1234",
            firstName = "Ada", lastName = "Byron", companyName = "Engine Works", firmTypeId = 2, countryId = "6251999", countryName = "Canada" })));
        Assert.Equal(EmailStatus.inactive, TestHost.Await(rds.DoesEmailExist(email)));
        // An inactive account cannot log in, so Login returns 1.
        Assert.Equal(1, TestHost.Await(rds.Login(email, "Pass-1234")));

        Assert.True(TestHost.Await(rds.CompleteRegistration(MailedKey(email), email)));
        Assert.Equal(EmailStatus.active, TestHost.Await(rds.DoesEmailExist(email)));
        Assert.Equal(0, TestHost.Await(rds.Login(email, "Pass-1234")));
        Assert.Equal("Ada", rds.GetGivenName());
        // The company name given at sign-up becomes the office's name.
        Assert.Equal("Engine Works", TestHost.Await(rds.GetOfficeInfo()).officeName);
    }

    [Fact]
    public void ForgottenPasswordIsResetByTheMailedKeyThenChangedInTheSettings()
    {
        var rds = Net.Scene(login: false);
        string email = NewEmail();
        // Creates a new user copied from 1001, puts them in office 101 and gives them a verified
        // account with a known password.
        long user = TestHost.Server.NextId();
        TestHost.Server.Users[user] = TestHost.Server.Users[1001].DeepClone().AsObject();
        TestHost.Server.UserOffice[user] = 101;
        TestHost.Server.Accounts[email] = new StandinServer.Account { Email = email, Password = "Old-Pass-1", Verified = true, UserId = user };

        Assert.True(TestHost.Await(rds.TryForgotPassword(email)));
        Assert.True(TestHost.Await(rds.ResetPassword(MailedKey(email), "Reset-Pass-2")));
        Assert.Equal(0, TestHost.Await(rds.Login(email, "Reset-Pass-2")));

        // After the reset the old password no longer verifies and the new one does.
        Assert.False(TestHost.Await(rds.VerifyPassword("Old-Pass-1")));
        Assert.True(TestHost.Await(rds.VerifyPassword("Reset-Pass-2")));
        Assert.True(TestHost.Await(rds.ChangePassword("Reset-Pass-2", "Changed-Pass-3")));
        // The change reaches the server's account record.
        Assert.Equal("Changed-Pass-3", TestHost.Server.Accounts[email].Password);
    }

    [Fact]
    public void CollaboratorsOfTheOfficeAndOfTheUserAreTheOfficesOtherUsers()
    {
        var rds = Net.Scene();
        long colleague = TestHost.Server.NextId();
        // Adds a colleague in office 101 who should appear among the collaborators.
        TestHost.Server.Users[colleague] = new JsonObject { ["id"] = colleague, ["firstName"] = "Lee", ["lastName"] = "Park", ["officePhone"] = "416-555-0177" };
        TestHost.Server.UserOffice[colleague] = 101;
        try
        {
            // No RemoteDataService job calls them: the service as RemoteDataService holds it, a component beside it.
            var accounts = rds.GetComponent<AccountService>();
            string token = TestHost.Await(rds.GetAccessTokenAsync());
            var ofOffice = TestHost.Await(accounts.GetCollaboratorsByOfficeAsync(token, "101")).collaborator;
            var lee = Assert.Single(ofOffice, c => c.id == colleague);
            // The collaborator's name joins the first and last names, company is the office's
            // name, and phone is the office phone.
            Assert.Equal(("Lee Park", "Northwind Interiors", "416-555-0177"), (lee.name, lee.company, lee.phone));
            // The requesting user, 1001, is left out of the list.
            Assert.DoesNotContain(ofOffice, c => c.id == 1001);
            // Asking by user 1001 gives the same ids in the same order as asking by office 101.
            Assert.Equal(ofOffice.Select(c => c.id), TestHost.Await(accounts.GetCollaboratorsByUserAsync(token, "1001")).collaborator.Select(c => c.id));
        }
        finally
        {
            // Removes the colleague so other tests see the office's original users.
            TestHost.Server.Users.Remove(colleague);
            TestHost.Server.UserOffice.Remove(colleague);
        }
    }

    [Fact]
    public void OfficeAndUserInfoAreTheAccountsAndAUserPatchIsKept()
    {
        var rds = Net.Scene();
        var office = TestHost.Await(rds.GetOfficeInfo());
        Assert.Equal((101L, "Northwind Interiors"), (office.id, office.officeName));
        var user = TestHost.Await(rds.GetUserInfo());
        Assert.Equal((1001L, TestHost.User), (user.id, user.email));

        // Keeps the old title so the finally block can put it back on the server.
        string title = user.jobTitle;
        user.jobTitle = "Lead designer";
        try
        {
            // The patch returns the updated info, and the server stores the new title.
            Assert.Equal("Lead designer", TestHost.Await(rds.PatchUserInfo(user)).jobTitle);
            Assert.Equal("Lead designer", (string)TestHost.Server.Users[1001]["jobTitle"]);
        }
        finally
        {
            TestHost.Server.Users[1001]["jobTitle"] = title;
        }
    }
}
