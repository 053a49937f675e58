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
    static string NewEmail() => "user-" + Guid.NewGuid().ToString("N")[..8] + "@example.test";

    static string MailedKey(string email) => Net.Server.Outbox.Last(m => m.To == email).Body.Split("key=")[1].Trim();

    [Fact]
    public void ConfigPicksTheVersionsEnvironmentThenSetsAppTokenMaterialsLogoAndPalette()
    {
        var rds = Net.Scene(login: false);
        string saved = Path.Combine(Application.persistentDataPath, "LastEnvConfig.json");
        File.Delete(saved);
        WhiteLabelConfig.logo = WhiteLabelConfig.logoWhite = null;

        Net.Run(ApiConfig.GetLocalConfig());

        Assert.Contains("\"prod\"", File.ReadAllText(saved));
        Assert.Equal("https://auth-service.prod.service-api.example/login", ApiConfig.API_AUTH_LOGIN);
        Assert.Equal(("standin-desktop-app", "prod"), (ApiConfig.APP_ID, ApiConfig.GetCurrentEnvironment()));
        Assert.False(Net.Server.Sessions[Net.Run(rds.GetAccessTokenAsync(true))].IsUser);
        var materials = rds.GetComponent<AssetCache>().materialMemoryCache;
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
        var app = Net.Server.Apps.Single(a => (string)a["appId"] == "standin-desktop-app");
        var prod = Net.Server.Environments["prod"];
        var saved = prod.DeepClone();
        var dialogue = UIUpdateDialogue.Instance;
        app["appId"] = "retired-desktop-app";
        try
        {
            Net.Run(ApiConfig.GetLocalConfig());
            Assert.Equal(("https://dorratec-installer.example/prod/setup-1.0.0.exe", 1f, true), (dialogue.LinkBox.text, dialogue.canvas.alpha, dialogue.canvas.interactable));

            // No prod link for the app's domain: the installer of the environment saved in LastEnvConfig.json.
            prod["links"][0]["DORRATECWebDomain"] = "portal.specportal.example";
            prod["StandaloneInstallerDownloadLink"] = "https://dorratec-installer.example/prod/setup-1.0.0-full.exe";
            Net.Run(ApiConfig.GetLocalConfig());
            Assert.Contains("setup-1.0.0-full.exe", File.ReadAllText(Path.Combine(Application.persistentDataPath, "LastEnvConfig.json")));
            Assert.Equal("https://dorratec-installer.example/prod/setup-1.0.0-full.exe", dialogue.LinkBox.text);
        }
        finally
        {
            app["appId"] = "standin-desktop-app";
            Net.Server.Environments["prod"] = saved;
        }
    }

    [Fact]
    public void LoginGetsAUserTokenWhoseCheckFillsTheProfile()
    {
        var rds = Net.Scene(login: false);
        Assert.Equal(1, Net.Run(rds.Login(TestHost.User, "not-the-password")));
        Assert.Equal(0, Net.Run(rds.Login(TestHost.User, TestHost.Password)));
        string token = Net.Run(rds.GetAccessTokenAsync());
        Assert.Equal(1001, Net.Server.Sessions[token].UserId);

        // A token from the command line: the check alone fills the profile.
        rds = Net.Scene(login: false);
        rds.SetAccessToken(token);
        Assert.Equal(101, Net.Run(rds.GetOfficeIdAsync()));
        Assert.Equal((1001L, TestHost.User), (rds.GetUserId(), rds.GetEmail()));
        Assert.Equal(((string)Net.Server.Users[1001]["firstName"], (string)Net.Server.Users[1001]["lastName"]), (rds.GetGivenName(), rds.GetFamilyName()));
    }

    [Fact]
    public void WithNoTokenCachedTheStoredCredentialsLogInAgain()
    {
        var rds = Net.Scene();
        string first = Net.Run(rds.GetAccessTokenAsync());
        rds.SetAccessToken(null);
        string second = Net.Run(rds.GetAccessTokenAsync());
        Assert.NotEqual(first, second);
        Assert.Equal((true, 1001L), (Net.Server.Sessions[second].IsUser, Net.Server.Sessions[second].UserId));
    }

    [Fact]
    public void SignUpMakesAnInactiveAccountThatTheMailedKeyActivates()
    {
        var rds = Net.Scene(login: false);
        string email = NewEmail();
        Assert.Equal(EmailStatus.unique, Net.Run(rds.DoesEmailExist(email)));

        Assert.True(Net.Run(rds.TrySignUp(new SignUp { email = email, password = "Pass-1234", confirmPassword = "Pass-1234",
            firstName = "Ada", lastName = "Byron", companyName = "Engine Works", firmTypeId = 2, countryId = "6251999", countryName = "Canada" })));
        Assert.Equal(EmailStatus.inactive, Net.Run(rds.DoesEmailExist(email)));
        Assert.Equal(1, Net.Run(rds.Login(email, "Pass-1234")));

        Assert.True(Net.Run(rds.CompleteRegistration(MailedKey(email), email)));
        Assert.Equal(EmailStatus.active, Net.Run(rds.DoesEmailExist(email)));
        Assert.Equal(0, Net.Run(rds.Login(email, "Pass-1234")));
        Assert.Equal("Ada", rds.GetGivenName());
        Assert.Equal("Engine Works", Net.Run(rds.GetOfficeInfo()).officeName);
    }

    [Fact]
    public void ForgottenPasswordIsResetByTheMailedKeyThenChangedInTheSettings()
    {
        var rds = Net.Scene(login: false);
        string email = NewEmail();
        long user = Net.Server.NextId();
        Net.Server.Users[user] = Net.Server.Users[1001].DeepClone().AsObject();
        Net.Server.UserOffice[user] = 101;
        Net.Server.Accounts[email] = new StandinServer.Account { Email = email, Password = "Old-Pass-1", Verified = true, UserId = user };

        Assert.True(Net.Run(rds.TryForgotPassword(email)));
        Assert.True(Net.Run(rds.ResetPassword(MailedKey(email), "Reset-Pass-2")));
        Assert.Equal(0, Net.Run(rds.Login(email, "Reset-Pass-2")));

        Assert.False(Net.Run(rds.VerifyPassword("Old-Pass-1")));
        Assert.True(Net.Run(rds.VerifyPassword("Reset-Pass-2")));
        Assert.True(Net.Run(rds.ChangePassword("Reset-Pass-2", "Changed-Pass-3")));
        Assert.Equal("Changed-Pass-3", Net.Server.Accounts[email].Password);
    }

    [Fact]
    public void CollaboratorsOfTheOfficeAndOfTheUserAreTheOfficesOtherUsers()
    {
        var rds = Net.Scene();
        long colleague = Net.Server.NextId();
        Net.Server.Users[colleague] = new JsonObject { ["id"] = colleague, ["firstName"] = "Lee", ["lastName"] = "Park", ["officePhone"] = "416-555-0177" };
        Net.Server.UserOffice[colleague] = 101;
        try
        {
            // No RemoteDataService job calls them: the service as RemoteDataService holds it, a component beside it.
            var accounts = rds.GetComponent<AccountService>();
            string token = Net.Run(rds.GetAccessTokenAsync());
            var ofOffice = Net.Run(accounts.GetCollaboratorsByOfficeAsync(token, "101")).collaborator;
            var lee = Assert.Single(ofOffice, c => c.id == colleague);
            Assert.Equal(("Lee Park", "Northwind Interiors", "416-555-0177"), (lee.name, lee.company, lee.phone));
            Assert.DoesNotContain(ofOffice, c => c.id == 1001);
            Assert.Equal(ofOffice.Select(c => c.id), Net.Run(accounts.GetCollaboratorsByUserAsync(token, "1001")).collaborator.Select(c => c.id));
        }
        finally
        {
            Net.Server.Users.Remove(colleague);
            Net.Server.UserOffice.Remove(colleague);
        }
    }

    [Fact]
    public void OfficeAndUserInfoAreTheAccountsAndAUserPatchIsKept()
    {
        var rds = Net.Scene();
        var office = Net.Run(rds.GetOfficeInfo());
        Assert.Equal((101L, "Northwind Interiors"), (office.id, office.officeName));
        var user = Net.Run(rds.GetUserInfo());
        Assert.Equal((1001L, TestHost.User), (user.id, user.email));

        string title = user.jobTitle;
        user.jobTitle = "Lead designer";
        try
        {
            Assert.Equal("Lead designer", Net.Run(rds.PatchUserInfo(user)).jobTitle);
            Assert.Equal("Lead designer", (string)Net.Server.Users[1001]["jobTitle"]);
        }
        finally
        {
            Net.Server.Users[1001]["jobTitle"] = title;
        }
    }
}
