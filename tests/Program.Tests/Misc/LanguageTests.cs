using System.Linq;
using I2.Loc;
using UnityEngine;
using Xunit;

/// <summary>
/// The code's messages read from I2's language source, in the language chosen on the login
/// screen: the registration link's panels, the catalogue's page label, the spec list's delete
/// confirmation; a change is recorded and the connection label written again.
/// </summary>
public class LanguageTests
{
    [Fact]
    public void AWrongRegistrationKeysLinkSaysTheEmailCouldNotBeRegistered()
    {
        var (email, _) = Seed.Registration();
        string output = TestHost.Launch($"visualspecbuilder://load?login%2Fwrong-key%2F{email.Replace("@", "%40")}", "wait",
            "get UICompletedRegistration.failureText", "get UICompletedRegistration.registrationFailurePanel.activeSelf",
            "get UICompletedRegistration.registrationSuccessfulPanel.activeSelf");

        Assert.Contains($"\nUnable to register {email}\nTrue\nFalse\n", output);
        Assert.False(TestHost.Server.Accounts[email].Verified);
    }

    [Fact]
    public void TheCataloguePageLabelShowsThePagesRangeAndTheTotal()
    {
        Pz.OpenNewSpec("Catalogue pages");
        TestHost.Run("set UIProductSearch.inpfSearchBarContents -", "wait");
        Assert.Equal("6 Products Available", TestHost.Get("UIProductSearch.tmpSearchCount"));
        Assert.Equal("1 - 4 of 6", TestHost.Get("UISearchResultsController.pageDisplay"));

        TestHost.Press(TestHost.Find<UISearchResultsController>(), "NextPage");
        Assert.Equal("5 - 6 of 6", TestHost.Get("UISearchResultsController.pageDisplay"));
    }

    [Fact]
    public void FrenchChosenOnTheLoginScreenTranslatesTheMessagesAndEnglishBringsThemBack()
    {
        string name = TestHost.Unique("Language");
        TestHost.NewSpec(name);
        try
        {
            TestHost.StartMain();
            int from = TestHost.Server.AnalyticsEvents.Count;
            TestHost.Run("press OnToggleDropdown", "press French", "wait");
            Assert.Equal("French", (string)Misc.Events(from, "Language Switched")[0]["event_properties"]["Language"]);
            Assert.Equal("Excellente connexion", TestHost.Get("UIManager.connectionLoadingText"));
            Assert.Equal($"Voulez-vous vraiment supprimer {name} ?", DeleteConfirmation(name));

            // The next start keeps French until English is chosen.
            TestHost.StartMain();
            TestHost.Run("press OnToggleDropdown", "press English", "wait");
            Assert.Equal($"Are you sure you want to delete {name}?", DeleteConfirmation(name));
        }
        finally
        {
            PlayerPrefs.DeleteKey("LANGUAGE");
            LocalizationManager.CurrentLanguage = "English";
        }
    }

    // Logged in, the spec's delete option in the list (its row's options box): the confirmation's text.
    static string DeleteConfirmation(string name)
    {
        TestHost.LogIn();
        TestHost.Run($"set UISpecSelectionManager.searchField \"{name}\"", "wait");
        TestHost.Press(TestHost.Find<UISpecSelectionManager>().specListTransform.GetComponentsInChildren<UISpecSelection>().Single(r => r.specName.text == name), "OnEditOptionsButton");
        TestHost.Run("press OnDeleteButton");
        return TestHost.Get("UISpecSelectionManager.deleteSpecConfirmText");
    }
}
