/*
 * Tests the spec selection screen reached after login: the specs, projects and masters lists,
 * paging and search, opening, making, renaming and deleting specs, project tabs, and copying a
 * masters. Each test creates its records on the fake server through the Pz helpers before
 * starting, with names from TestHost.Unique. Typing such a name into the search field leaves only
 * that test's rows in the list. Card buttons are pressed by row index, as in "press OnSelected 0".
 * Results are read back from the server's records, the manager's fields and the application's spec
 * id.
 */
using System;
using System.Linq;
using DORRATEC;
using I2.Loc;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The spec list after login, through its buttons and its cards' buttons and options: the specs,
/// projects and masters pages with their search, a spec opened, specs made, renamed and deleted, a
/// project's tab with its specs, a masters duplicated and copied into a new project.
/// </summary>
public class UiPZSpecSelectionTests
{
    /// <summary>
    /// The manager is looked up again on every access, so it never refers to one from before a
    /// StartMain.
    /// </summary>
    static UISpecSelectionManager List => TestHost.Find<UISpecSelectionManager>();

    // The shown rows of the spec list: their names, in order.
    static string[] Specs() => List.specListTransform.GetComponentsInChildren<UISpecSelection>().Select(r => r.specName.text).ToArray();

    [Fact]
    public void SpecPagesOfTenFollowTheSearchAndTheLanguageAndARowOpensItsSpec()
    {
        string prefix = TestHost.Unique("Pz Page");
        // The names are padded to two digits, "01" to "12", so each one is unique under the shared
        // prefix.
        for (int i = 1; i <= 12; i++) Pz.NewSpec($"{prefix} {i:00}");
        try
        {
            TestHost.StartMain();
            TestHost.LogIn();
            TestHost.Run($"set UISpecSelectionManager.searchField \"{prefix}\"", "wait");
            // The newest spec comes first, ten to a page. Range(3, 10) reversed gives 12 down to
            // 03 on the first page.
            Assert.Equal(Enumerable.Range(3, 10).Reverse().Select(i => $"{prefix} {i:00}"), Specs());
            Assert.Equal("1 - 10", List.navigationCountText.text);
            // On the first page there is nothing before it but twelve results remain after it, so
            // only "next" is enabled.
            Assert.Equal((false, true), (List.previousPageButton.interactable, List.nextPageButton.interactable));
            Assert.True(List.cancelSearchButton.activeSelf);

            TestHost.Run("press NextPage", "wait");
            // The second page holds the two oldest specs, counted as "11 - 12".
            Assert.Equal(new[] { prefix + " 02", prefix + " 01" }, Specs());
            Assert.Equal("11 - 12", List.navigationCountText.text);
            Assert.Equal((true, false), (List.previousPageButton.interactable, List.nextPageButton.interactable));

            // A language change shows the list again, from its first page.
            Pz.NewSpec(prefix + " 13");
            LocalizationManager.CurrentLanguage = "French";
            TestHost.Run("wait");
            Assert.Equal(prefix + " 13", Specs()[0]);
            Assert.Equal("1 - 10", List.navigationCountText.text);
        }
        finally
        {
            // The language is restored here, so a failed assertion cannot leave French for later
            // tests.
            LocalizationManager.CurrentLanguage = "English";
        }

        // The search cleared, the newest spec comes first: one left without a name opens as Untitled.
        long nameless = Pz.NewSpec("Pz Nameless");
        // The name is emptied on the server after creation, which gives a spec that has no name.
        TestHost.Server.Specs[nameless].Data["name"] = "";
        TestHost.Run("press ClearSearch", "wait");
        Assert.False(List.cancelSearchButton.activeSelf);
        var row = List.specListTransform.GetComponentsInChildren<UISpecSelection>()[0];
        // The row shows the spec's id and an empty name, not a placeholder.
        Assert.Equal((nameless.ToString(), ""), (row.specIdText.text, row.specName.text));
        TestHost.Run("press OnSelected 0");
        Assert.True(TestHost.WaitFor("RoomEdit3D"), "no RoomEdit3D state");
        // Opening the spec writes "Untitled" back to the server as its name.
        Assert.Equal("Untitled", (string)TestHost.Server.Specs[nameless].Data["name"]);
        Assert.Equal(nameless.ToString(), TestHost.Get("DorratecApplication.specId"));
    }

    [Fact]
    public void ACardOfASpecDeletedMeanwhileLeadsBackToTheSpecList()
    {
        string name = TestHost.Unique("Pz Gone");
        long gone = Pz.NewSpec(name);
        TestHost.StartMain();
        TestHost.LogIn();
        TestHost.Run($"set UISpecSelectionManager.searchField \"{name}\"", "wait");
        TestHost.Server.Specs.Remove(gone);   // deleted on another computer while its card shows
        TestHost.Run("press OnSelected 0", "wait");
        // Selecting the missing spec leaves the app in SpecSelection with the loading screen
        // hidden, instead of opening the editor.
        Assert.Equal("True", TestHost.Run("call StateManager.isCurrentState SpecSelection").Trim());
        Assert.False(UIManager.Instance.loadingScreenController.gameObject.activeSelf);
    }

    [Fact]
    public void TheSecondOfTwoSpecCardsOpensItsSpec()
    {
        string name = TestHost.Unique("Pz Pair");
        long older = Pz.NewSpec(name + " A");
        Pz.NewSpec(name + " B");
        TestHost.StartMain();
        TestHost.LogIn();
        // Newest comes first, so row 1 is "A", the older of the two.
        TestHost.Run($"set UISpecSelectionManager.searchField \"{name}\"", "wait", "press OnSelected 1");
        Assert.True(TestHost.WaitFor("RoomEdit3D"), "no RoomEdit3D state");
        Assert.Equal(older.ToString(), TestHost.Get("DorratecApplication.specId"));
        Assert.Equal(name + " A", SpecBuilder.Instance.currentSpec.name);
    }

    [Fact]
    public void SpecsAreRenamedDeletedAndMadeFromTheList()
    {
        string name = TestHost.Unique("Pz Edit");
        long id = Pz.NewSpec(name);
        TestHost.StartMain();
        TestHost.LogIn();
        TestHost.Run($"set UISpecSelectionManager.searchField \"{name}\"", "wait");

        TestHost.Run("press OnEditOptionsButton 0");
        Assert.True(List.editSpecOptionsPanel.activeSelf);
        TestHost.Run("press OnEditNameButton");
        Assert.Equal(name, List.editSpecNameField.text);
        // A name of only a space keeps the confirm button disabled.
        TestHost.Run("set UISpecSelectionManager.editSpecNameField \" \"");
        Assert.False(List.editSpecConfirmButton.interactable);
        TestHost.Run($"set UISpecSelectionManager.editSpecNameField \"{name} Lobby\"", "press OnEditNameConfirmButton", "wait");
        Assert.Equal(name + " Lobby", (string)TestHost.Server.Specs[id].Data["name"]);
        Assert.Equal(new[] { name + " Lobby" }, Specs());

        // Delete asks first: its cancel keeps the spec.
        TestHost.Run("press OnEditOptionsButton 0", "press OnDeleteButton", "press CancelDeleteSpecConfirm", "press OnEditOptionsButton 0", "press OnDeleteButton");
        Assert.True(List.deleteSpecConfirmPanel.activeSelf);
        TestHost.Run("press OnDeleteConfirmButton", "wait");
        Assert.False(TestHost.Server.Specs.ContainsKey(id));
        Assert.Empty(Specs());
        // An empty list shows "0 - 0" as its count.
        Assert.Equal("0 - 0", List.navigationCountText.text);

        // A name of only spaces disables creation, just as on rename.
        TestHost.Run("set UISpecSelectionManager.newSpecNameField \"   \"");
        Assert.False(List.newSpecConfirmButton.interactable);
        TestHost.Run($"set UISpecSelectionManager.newSpecNameField \"{name} New\"");
        Assert.True(List.newSpecConfirmButton.interactable);
        TestHost.Run("press OnCreateNewSpecButton");
        Assert.True(TestHost.WaitFor("RoomEdit3D"), "no RoomEdit3D state");
        var made = TestHost.Server.Specs.Values.Single(s => (string)s.Data["name"] == name + " New");
        Assert.Equal(made.Data["id"].ToString(), TestHost.Get("DorratecApplication.specId"));
    }

    [Fact]
    public void ProjectRowOpensATabOfItsSpecsWhereANewSpecJoinsTheProject()
    {
        string name = TestHost.Unique("Pz Tower");
        long first = Pz.NewSpec(name + " Level 1"), second = Pz.NewSpec(name + " Level 2");
        // The project holds the two specs made above. The list below also shows a third spec named
        // after the project, which is why its details read "3 Specs".
        var project = Pz.NewProject(name, false, first, second);
        TestHost.StartMain();
        TestHost.LogIn();

        TestHost.Run("press ProjectsToggle", "wait", $"set UISpecSelectionManager.searchField \"{name}\"", "wait");
        var row = List.projectListTransform.GetComponentsInChildren<UIProjectSelection>().Single();
        Assert.Equal(name, row.projectName.text);
        Assert.StartsWith("3 Specs | Toronto, Ontario, Canada | Commercial | Last Update:", row.detailsText.text);

        TestHost.Run("press OnSelected 0", "wait");
        var tab = List.projectTabListTransform.GetComponentsInChildren<UIProjectSelectionTab>().Single();
        Assert.Equal(name, tab.tabName.text);
        Assert.True(tab.GetComponent<UnityEngine.UI.Toggle>().isOn);
        // The tab lists the project's specs newest first, with the spec named after the project
        // last.
        Assert.Equal(new[] { name + " Level 2", name + " Level 1", name }, Specs());
        Assert.Equal("1 - 3", List.navigationCountText.text);
        // The search then filters within the open project tab.
        TestHost.Run($"set UISpecSelectionManager.searchField \"Level 1\"", "wait");
        Assert.Equal(new[] { name + " Level 1" }, Specs());

        TestHost.Run($"set UISpecSelectionManager.newSpecNameField \"{name} Level 3\"", "press OnCreateNewSpecButton");
        Assert.True(TestHost.WaitFor("RoomEdit3D"), "no RoomEdit3D state");
        var made = TestHost.Server.Specs.Values.Single(s => (string)s.Data["name"] == name + " Level 3");
        // A spec created while a project tab is open gets that project's id and is added to the
        // project's spec list.
        Assert.Equal(project["id"].ToString(), made.Data["projectId"].ToString());
        Assert.Contains(name + " Level 3", TestHost.Server.Projects[(long)project["id"]].Data["specs"].AsArray().Select(s => (string)s["name"]));
        Assert.Equal(made.Data["id"].ToString(), TestHost.Get("DorratecApplication.specId"));
    }

    [Fact]
    public void MastersDuplicatedOpensItsCopyAndCopiedIntoANewProjectOpensThat()
    {
        string name = TestHost.Unique("Pz Standards");
        long masters = (long)Pz.NewProject(name, true)["id"];
        TestHost.StartMain();
        TestHost.LogIn();
        TestHost.Run("press MastersToggle", "wait", $"set UISpecSelectionManager.searchField \"{name}\"", "wait");

        // Duplicating the masters creates a "(copy)" masters and opens its tab, which limits the
        // search to the copy's id.
        TestHost.Run("press OnEditOptionsButton 0", "press OnDuplicateMastersButton", "wait 1", "wait");
        var copy = TestHost.Server.Projects.Values.Single(p => p.Master && (string)p.Data["name"] == name + " (copy)");
        Assert.True(List.mastersTab.gameObject.activeSelf);
        Assert.Equal(name + " (copy)", List.mastersTab.tabName.text);
        Assert.Equal(copy.Data["id"].ToString(), List.projectIdToSearch);

        TestHost.Run("press OnCloseButton", "wait", $"set UISpecSelectionManager.searchField \"{name}\"", "wait");
        // The copy also matches the search, so the original card is found by its id among the
        // active cards.
        int card = List.mastersList.Where(c => c.gameObject.activeSelf).ToList().FindIndex(c => c.mastersId == masters.ToString());
        TestHost.Run($"press OnEditOptionsButton {card}", "press CopyMastersToNewProject", "wait 1", "wait");
        // Copying into a new project makes a project, not a masters, with the masters' name; it
        // includes a spec of that name and opens its tab.
        var project = TestHost.Server.Projects.Values.Single(p => !p.Master && (string)p.Data["name"] == name);
        Assert.Equal("120", project.Data["area"].ToString());
        Assert.Contains(name, project.Data["specs"].AsArray().Select(s => (string)s["name"]));
        Assert.Equal(project.Data["id"].ToString(), List.projectIdToSearch);
        Assert.Equal(name, List.projectTabListTransform.GetComponentsInChildren<UIProjectSelectionTab>().Single().tabName.text);
    }

    [Fact]
    public void DeletedProjectLeavesTheListAndItsTabCloses()
    {
        string name = TestHost.Unique("Pz Annex");
        long project = (long)Pz.NewProject(name, false)["id"];
        TestHost.StartMain();
        TestHost.LogIn();
        // The project's tab is opened first, and the test then goes back to the projects list and
        // searches again, so the deleted project has a tab that must close.
        TestHost.Run("press ProjectsToggle", "wait", $"set UISpecSelectionManager.searchField \"{name}\"", "wait", "press OnSelected 0", "wait",
            "press ProjectsToggle", "wait", $"set UISpecSelectionManager.searchField \"{name}\"", "wait");

        TestHost.Run("press OnEditOptionsButton 0");
        // The options button records which project is being edited, and the delete acts on that
        // project.
        Assert.Equal(project.ToString(), List.projectToEdit);
        TestHost.Run("press OnDeleteButton");
        // Projects use the same delete confirmation panel as specs.
        Assert.True(List.deleteSpecConfirmPanel.activeSelf);
        TestHost.Run("press OnDeleteConfirmButton", "wait");

        Assert.False(TestHost.Server.Projects.ContainsKey(project));
        Assert.Empty(List.projectTabListTransform.GetComponentsInChildren<UIProjectSelectionTab>());
        // After the delete the projects page is still the one shown, and the deleted project no
        // longer appears among its rows.
        Assert.True(List.projectsToggle.isOn);
        Assert.DoesNotContain(project.ToString(), List.projectListTransform.GetComponentsInChildren<UIProjectSelection>().Select(r => r.projectId));
    }
}
