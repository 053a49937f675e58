/*
 * Drives the running application through the test host's scripted commands (press, set, wait) and
 * then reads UI components and the test server's records to check the screens reached from the
 * start: masters cards and their tab, copying masters into a project, the guest explore flow, a
 * space made from a floor plan, the registration link, the login language switch and the start-up
 * fade. Each test seeds its data on the server before starting the app, because the screens load
 * what the server holds at start or login. The helpers' Single calls fail unless a search by a
 * seeded name leaves exactly one match.
 */
using System.IO;
using System.Linq;
using DORRATEC;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// What the start and the spec list lead to: the masters cards and tab, copying masters into a
/// project, the demo rooms to explore, a space made from a floor plan, the e-mail link that
/// completes a registration, the login screen's language and the start's fade.
/// </summary>
public class SpecListTests
{
    /// <summary>
    /// Expression-bodied, so every use calls Find again and reads whichever spec list component
    /// exists at that moment.
    /// </summary>
    static UISpecSelectionManager List => TestHost.Find<UISpecSelectionManager>();

    // The spec list's masters, found by name.
    static void ShowMasters(string name)
    {
        // The masters toggle is pressed first so the search text filters the masters view; the
        // second wait lets the filtered cards appear before a caller reads them.
        TestHost.Run("press MastersToggle", "wait", $"set UISpecSelectionManager.searchField \"{name}\"", "wait");
    }

    /// <summary>
    /// Only active cards whose title equals the name exactly count. Single throws when none or more
    /// than one qualify, so inactive cards that still carry an old title are skipped.
    /// </summary>
    static UIMastersSelection Card(string name) => List.mastersList.Single(card => card.gameObject.activeSelf && card.mastersTitle.text == name);

    // The explore screen as a guest enters it: the login screen's guest button.
    static UIExploreDorratec Explore()
    {
        // The guest button lives on the login screen, so the app must be showing it when this is
        // called.
        TestHost.Run("press OnGuestLoginButton", "wait");
        // WaitFor reports its outcome as a bool; the assert turns a state that never arrives into
        // a failure that names it.
        Assert.True(TestHost.WaitFor("ExploreDorratecNavigation"), "no ExploreDorratecNavigation state");
        // The extra wait lets the explore screen fill its facilities and layouts before the
        // component is returned.
        TestHost.Run("wait");
        return TestHost.Find<UIExploreDorratec>();
    }

    // The account given stands as the app's guest account (its specs and projects the demo rooms)
    // while the application starts and the body runs.
    static void AsGuest(string user, System.Action body)
    {
        // The app record is picked by its appId; Single throws if it is missing or repeated.
        var app = TestHost.Server.Apps.Single(a => (string)a["appId"] == "standin-desktop-app");
        // A deep copy of the current value is kept, detached from the node about to be replaced,
        // so it can be put back later.
        var guest = app["guestUserId"].DeepClone();
        // The override is made before StartMain, so the application starts with this account as
        // its guest account.
        app["guestUserId"] = TestHost.Server.Accounts[user].UserId;
        try
        {
            TestHost.StartMain();
            body();
        }
        finally
        {
            // Restoring in finally puts the old guest id back even when the body's asserts throw,
            // so later tests see the usual guest account.
            app["guestUserId"] = guest;
        }
    }

    [Fact]
    public void MastersCardShowsItsRoomsPlaceBuildingAndPeopleAndOpensItsTab()
    {
        string name = TestHost.Unique("Clinic Standards");
        // The class and two collaborators give the card's building and people fields something to
        // show; the place and creator asserted below come from what Seed.Project fills in beyond
        // these arguments.
        Seed.Project(name, masters: true, buildingClass: "Commercial", collaborators: new[] { "lead@clinic.example", "site@clinic.example" });
        TestHost.StartMain();
        TestHost.LogIn();
        ShowMasters(name);

        var card = Card(name);
        Assert.Equal(name, card.roomTitle.text);
        Assert.Equal("Toronto, Ontario, Canada", card.location.text);
        Assert.Equal("Commercial-Office", card.buildingInfo.text);
        // Collaborators appear in seeding order, joined by a comma and a space.
        Assert.Equal("lead@clinic.example, site@clinic.example", card.collaborators.text);
        Assert.Equal("Dana Reyes", card.creator.text);
        // The timestamp must be a zero-padded year/month/day followed by a 24-hour time, with
        // nothing after it.
        Assert.Matches(@"^Last Update: \d{4}/\d\d/\d\d \d\d:\d\d:\d\d$", card.lastUpdate.text);
        // Reference equality: when the masters has collaborators, the type icon must be the card's
        // own collab sprite object.
        Assert.Same(card.collabSprite, card.mastersTypeIcon.sprite);

        // Index 0 selects the first OnSelected target, and after the search that is this card.
        TestHost.Run("press OnSelected 0", "wait");
        Assert.True(List.mastersTab.gameObject.activeSelf);
        Assert.Equal(name, List.mastersTab.tabName.text);
        Assert.True(List.isMaster);
        // Opening the tab sets isMaster and points the list's project search at the card's
        // mastersId.
        Assert.Equal(card.mastersId, List.projectIdToSearch);
        // Closing the tab hides it but leaves the masters toggle on, so the list stays in its
        // masters view.
        TestHost.Run("press OnCloseButton", "wait");
        Assert.False(List.mastersTab.gameObject.activeSelf);
        Assert.True(List.mastersToggle.isOn);
    }

    [Fact]
    public void MastersAreCopiedIntoTheProjectPickedFromTheSearch()
    {
        string masters = TestHost.Unique("Lobby Masters"), project = TestHost.Unique("Airport Hotel");
        Seed.Project(masters, masters: true);
        // The id comes from the record Seed.Project returns and is compared with the dialog's row
        // and with the server later.
        long projectId = (long)Seed.Project(project, buildingClass: "Commercial")["id"];
        TestHost.StartMain();
        TestHost.LogIn();
        ShowMasters(masters);
        // The search above leaves the seeded masters as the first card, so edit options at index 0
        // open its menu.
        TestHost.Run("press OnEditOptionsButton 0", "press CopyToProject", "wait");

        var copy = TestHost.Find<UICopyToProjectOptions>();
        TestHost.Run($"set UICopyToProjectOptions.SearchField \"{project}\"", "wait");
        // Rows are collected under the prefab's parent, the container the dialog fills, so Single
        // checks that the search left exactly one project.
        var rows = copy.CopyToProjectSelectionPrefab.transform.parent.GetComponentsInChildren<UICopyToProjectSelection>();
        Assert.Equal(projectId.ToString(), rows.Single().projectId.text);
        Assert.StartsWith("Last Update: ", rows.Single().lastUpdate.text);

        TestHost.Run("press \"ProjectRow(Clone)\" 0", "wait");
        var specs = TestHost.Server.Projects[projectId].Data["specs"].AsArray().Select(s => (string)s["name"]);
        // The copied masters is appended after the spec the project was seeded with, so the stored
        // names are the project's, then the masters'.
        Assert.Equal(new[] { project, masters }, specs);
        // After the copy, the list searches the target project and the dialog hides itself.
        Assert.Equal(projectId.ToString(), List.projectIdToSearch);
        Assert.False(copy.gameObject.activeSelf);

        // The list now shows the project, so the masters toggle is pressed again before the dialog
        // is reopened from the same card.
        TestHost.Run("press MastersToggle", "wait", "press OnEditOptionsButton 0", "press CopyToProject", "wait",
            "set UICopyToProjectOptions.SearchField \"no such project\"", "wait");
        // A search with no match shows the prompt with the term in quotes, and the container holds
        // no rows.
        Assert.True(copy.SearchPromptGO.activeSelf);
        Assert.Equal("No Search results found for \"no such project\"", copy.SearchPromptText.text);
        Assert.Empty(copy.CopyToProjectSelectionPrefab.transform.parent.GetComponentsInChildren<UICopyToProjectSelection>());
    }

    [Fact]
    public void ExploringOpensTheLayoutPickedFromAFacility()
    {
        // The demo rooms of an account of their own (the app's guest account while the test runs): a clinic's and an office's.
        string user = Seed.Account(), clinic = TestHost.Unique("Demo Clinic");
        // The room is seeded into the first spec of the clinic project, the one created with it,
        // under the same account.
        Seed.Room((long)Seed.Project(clinic, buildingClass: "Institutional", user: user)["specs"][0]["id"], user);
        Seed.Project(TestHost.Unique("Demo Office"), buildingClass: "Commercial", user: user);
        AsGuest(user, () =>
        {
            var explore = Explore();
            // Of the three facility slots, the two whose building classes have seeded projects are
            // enabled and the third stays off.
            Assert.Equal(new[] { true, true, false }, explore.facilities.Select(f => f.FacilityButton.interactable));
            // Slot 1 leads to the Institutional prompt, the clinic's class.
            TestHost.Press(explore.facilities[1].FacilityButton);
            TestHost.Run("wait");
            Assert.Equal("Please choose the layout type of your Institutional building", explore.ChooseLayoutText.text);
            // Only the clinic's spec is offered for this class, because the office project belongs
            // to another class.
            var layout = explore.LayoutContentContainer.GetComponentsInChildren<UILayoutType>().Single();
            Assert.Equal(clinic, layout.label.text);
            Assert.False(explore.ContinueBtn.interactable);

            TestHost.Press(layout);
            Assert.True(explore.ContinueBtn.interactable);
            TestHost.Press(explore, "OnContinueButtonClicked");
            Assert.True(TestHost.WaitFor("RoomEdit3D"));
            // Continuing loads the chosen layout's spec into SpecBuilder and clears the layout's
            // selection mark.
            Assert.Equal(clinic, SpecBuilder.Instance.currentSpec.name);
            Assert.False(layout.Selection.activeSelf);
        });
    }

    [Fact]
    public void WithoutProjectsTheSpecsAreTheLayoutsAndWithoutEitherTheEmptyNoticeShows()
    {
        // An account of its own as the app's guest account, with neither.
        string user = Seed.Account();
        AsGuest(user, () =>
        {
            var explore = Explore();
            Assert.True(explore.NoDemoSpecsScreen.activeSelf);
            Assert.DoesNotContain(explore.facilities, f => f.FacilityButton.interactable);
            Assert.False(explore.ContinueBtn.interactable);

            // Back returns to login; the spec is seeded only then, so the next explore visit loads
            // it from the server.
            TestHost.Press(explore, "OnBackButtonClicked");
            Assert.True(TestHost.WaitFor("Login"));
            TestHost.Run("wait");
            string spec = TestHost.Unique("Demo Lobby");
            Seed.Spec(spec, user);
            // The return value is discarded and the earlier explore variable is read again, so
            // these asserts rely on the same screen object being reused.
            Explore();
            Assert.False(explore.FacilityGO.activeSelf);
            // Its facility slots are hidden with the step.
            Assert.DoesNotContain(explore.facilities, f => f.gameObject.activeInHierarchy);
            Assert.False(explore.NoDemoSpecsScreen.activeSelf);
            // With specs but no projects, the facility step is skipped and the prompt no longer
            // names a building class.
            Assert.Equal("Please choose a layout type", explore.ChooseLayoutText.text);
            Assert.Equal(spec, explore.LayoutContentContainer.GetComponentsInChildren<UILayoutType>().Single().label.text);
        });
    }

    [Fact]
    public void MySpaceStartsANewSpecFromTheFloorPlanPickedAndNamed()
    {
        string name = TestHost.Unique("My Washroom");
        TestHost.StartMain();
        TestHost.LogIn();
        // The spec list's My Space button.
        TestHost.Press(List, "MySpace");
        Assert.True(TestHost.WaitFor("CreateMySpace"));
        // A name is typed and the screen is then left for login, to check that leaving clears the
        // field.
        TestHost.Run("wait", "set UICreateMySpace.SpaceName Draft");
        TestHost.Press(TestHost.Find<UICreateMySpace>(), "OnBackButtonClicked");
        Assert.True(TestHost.WaitFor("Login"));
        TestHost.Run("wait");
        // Found after backing out and kept for the second visit, so one component serves both the
        // cleared-name check and the rest of the test.
        var space = TestHost.Find<UICreateMySpace>();
        Assert.Equal("", space.SpaceName.text);
        TestHost.LogIn();
        TestHost.Press(List, "MySpace");
        Assert.True(TestHost.WaitFor("CreateMySpace"));
        TestHost.Run("wait");
        var plan = space.FloorPlanContentContainer.GetComponentsInChildren<UISpaceFloorPlan>().Single();
        Assert.Equal("Rectangular Room", plan.label.text);
        // The only floor plan's template has four walls in its first room definition.
        Assert.Equal(4, plan.roomTemplate.roomDefinition[0].wallProperties.Length);
        Assert.False(space.LoadingPanel.activeSelf);

        TestHost.Press(plan);
        Assert.True(plan.Selection.activeSelf);
        Assert.False(space.ContinueBtn.interactable);
        // A name of spaces counts as empty: Continue needs both a selected plan and a name with
        // visible characters.
        TestHost.Run("set UICreateMySpace.SpaceName \"  \"");
        Assert.False(space.ContinueBtn.interactable);
        TestHost.Run($"set UICreateMySpace.SpaceName \"{name}\"");
        Assert.True(space.ContinueBtn.interactable);

        TestHost.Press(space, "OnContinueButtonClicked");
        TestHost.Run("wait");
        Assert.True(TestHost.WaitFor("RoomEdit3D"));
        // The new spec is found on the server by name; its stored config records the chosen plan's
        // title as its room template.
        var spec = TestHost.Server.Specs.Values.Single(s => (string)s.Data["name"] == name);
        Assert.Equal("Rectangular Room", (string)spec.Config["config"]["roomTemplate"]["roomTitle"]);
        Assert.Equal(name, SpecBuilder.Instance.currentSpec.name);
        // Starting the space also clears the name field for the next visit.
        Assert.Equal("", space.SpaceName.text);
    }

    [Fact]
    public void RegistrationLinkVerifiesTheAccountAndShowsItsEmail()
    {
        var (email, key) = Seed.Registration();
        // The query carries login/key/email percent-encoded: %2F stands for each slash and %40 for
        // the at sign.
        string link = $"visualspecbuilder://load?login%2F{key}%2F{email.Replace("@", "%40")}";

        // Launch starts the app with the link and returns the value of each get on its own line,
        // in the order the gets are listed.
        string output = TestHost.Launch(link, "wait", "get UICompletedRegistration.successText", "get UICompletedRegistration.registrationSuccessfulPanel.activeSelf",
            "get UICompletedRegistration.registrationLoadingPanel.activeSelf", "get UICompletedRegistration.registrationFailurePanel.activeSelf");

        Assert.True(TestHost.Server.Accounts[email].Verified);
        // The leading and trailing newlines anchor each value to a whole line: the success text,
        // then the successful panel shown and the loading and failure panels hidden.
        Assert.Contains($"\n{email} has been registered\nTrue\nFalse\nFalse\n", output);
    }

    [Fact]
    public void ChosenLanguageIsSavedAndTheListCloses()
    {
        TestHost.StartMain();
        var language = TestHost.Find<UILoginLanguageSwitch>();
        TestHost.Run("press OnToggleDropdown");
        Assert.True(language.languageDropdown.activeSelf);
        Assert.True(language.dropdownArrowUp.activeSelf);

        // Pressing the French entry switches I2's current language and writes it under the
        // LANGUAGE key in the JSON file that backs PlayerPrefs.
        TestHost.Run("press French");
        Assert.Equal("French", I2.Loc.LocalizationManager.CurrentLanguage);
        Assert.Contains("\"LANGUAGE\": \"French\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
        Assert.False(language.languageDropdown.activeSelf);
        Assert.True(language.dropdownArrowDown.activeSelf);
        // The choice persists in PlayerPrefs, so English is restored for later tests that read
        // English text.
        TestHost.Run("press OnToggleDropdown", "press English");
    }

    [Fact]
    public void StartFadesItsOverlayOut()
    {
        TestHost.StartMain();
        // Single requires the fade to hold exactly one image; once the start has run, that image
        // must be fully transparent and deactivated.
        var overlay = TestHost.Find<UIManager>().InitFade.fadeImg.Single();
        Assert.Equal(0f, overlay.color.a);
        Assert.False(overlay.gameObject.activeSelf);
    }
}
