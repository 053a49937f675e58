/*
 * Walks the project and masters wizards through the test host's commands, then checks each step's
 * on-screen state and the record the test server stores when Finish is pressed. Helpers fill the
 * steps in the order they require: step one's name, date, area and place, then step two's building
 * class and type chosen by button index, then step three's collaborators. Stored finds a saved
 * record by name, and Place and Building flatten it into the strings the asserts compare. Edits
 * reopen a record through its card, so each edit test first creates that record through the wizard
 * in the same run.
 */
using System.Linq;
using System.Text.Json.Nodes;
using DORRATEC;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The spec list's project and masters wizards, opened by the list's New buttons and the cards'
/// Edit options: step one's fields with the date picker and the country, state and city lists,
/// step two's building class and type buttons, step three's collaborators, and what the server
/// stores at the end; the fields' required markers.
/// </summary>
public class WizardTests
{
    /// <summary>
    /// Both validators are looked up again on every access, so they follow whichever wizard
    /// instance is current after it is closed and reopened.
    /// </summary>
    static UINewProjectValidator Project => TestHost.Find<UINewProjectValidator>();
    static UINewMastersValidator Masters => TestHost.Find<UINewMastersValidator>();

    /// <summary>
    /// Single throws unless exactly one stored project has the name, so a renamed record is looked
    /// up by its new name.
    /// </summary>
    static JsonObject Stored(string name) => TestHost.Server.Projects.Values.Single(p => (string)p.Data["name"] == name).Data;

    /// <summary>
    /// City and province use null-conditional access, so a missing level prints as empty text;
    /// country has no such guard. A masters stored with only a country gives ", , Canada".
    /// </summary>
    static string Place(JsonNode project) =>
        $"{project["location"]["city"]?["value"]}, {project["location"]["province"]?["value"]}, {project["location"]["country"]["value"]}";

    /// <summary>
    /// Reads only the first building class and that class's first type, joined by a hyphen:
    /// Commercial with Office gives "Commercial-Office".
    /// </summary>
    static string Building(JsonNode project) =>
        $"{project["building"]["buildingClasses"][0]["value"]}-{project["building"]["buildingClasses"][0]["buildingTypes"][0]["value"]}";

    // The place picked from the wizard's lists, each row by its place in the seeded list (state
    // and city none: left blank).
    static void PickPlace(int country, int state = -1, int city = -1)
    {
        // The country comes first and every press is followed by a wait, because the state rows
        // load from the chosen country and the city rows from the chosen state.
        TestHost.Run($"press \"CountryItem(Clone)\" {country}", "wait");
        // A negative index, the default, skips that level and leaves it blank.
        if (state >= 0) TestHost.Run($"press \"StateItem(Clone)\" {state}", "wait");
        if (city >= 0) TestHost.Run($"press \"CityItem(Clone)\" {city}", "wait");
    }

    // The wizard's first step done, the building class and type picked by their buttons, and the
    // second step done.
    static void Building(string typeButton, int buildingClass, int type)
    {
        // Step one must already be valid, because the class buttons belong to step two. The class
        // and its type row are pressed by index; typeButton names the row prefab, which differs
        // between the project and masters wizards.
        TestHost.Run("press OnContinueButtonStepOne", "wait", $"press OnButtonPressed {buildingClass}", "wait",
            $"press \"{typeButton}(Clone)\" {type}", "press OnContinueButtonStepTwo", "wait");
    }

    // The card of that name in the projects (or masters) list, its options and their Edit: the
    // wizard opens filled in.
    static void EditCard(string list, string name, string edit)
    {
        // Card index 0 is used, so the name search must leave this record first; the edit entry
        // then opens the wizard filled from the stored record.
        TestHost.Run($"press {list}", "wait", $"set UISpecSelectionManager.searchField \"{name}\"", "wait", "press OnEditOptionsButton 0", $"press {edit}", "wait");
    }

    [Fact]
    public void NewProjectWizardCreatesTheProjectWithItsPlaceBuildingAndCollaborator()
    {
        TestHost.StartMain();
        TestHost.LogIn();
        string name = TestHost.Unique("Harbour Clinic");
        TestHost.Run("press NewProjectButton", "wait");
        // A new wizard shows the create title; opening from a card switches it to the edit title.
        Assert.Equal("Create New Project", Project.panelTitle.text);
        // The picker opens at the date typed and its day's button puts the day in.
        TestHost.Run($"set UINewProjectValidator.newProjectNameField \"{name}\"", "set UINewProjectValidator.newProjectAddressField \"1 Harbour St\"",
            "set UINewProjectValidator.newProjectAreaField 1200", "set UINewProjectValidator.newProjectBidDateField 2031-05-01", "press OnBidDatePressed",
            "press \"Day(Clone)\" 16");
        // Day button index 16 puts day 17 into the field, replacing the day that was typed.
        Assert.Equal("2031-05-17", Project.newProjectBidDateField.text);
        // Picking a day also closes the picker's panel.
        Assert.False(TestHost.Find<UIDatePickerManager>().transform.parent.gameObject.activeSelf);
        PickPlace(0, 0, 0);

        Building("BuildingType", 0, 0);
        // The class buttons are listed in this order, so OnButtonPressed 0 chose the first of
        // them.
        Assert.Equal(new[] { "Commercial", "Institutional", "Residential" }, Project.buildingClassList.Select(b => b.text.text));
        TestHost.Run("set UINewProjectValidator.collaboratorField partner@harbour.example", "press AddCollaborator", "wait", "press OnFinishButton", "wait");

        var project = Stored(name);
        // The area is stored as a number and compared as a long.
        Assert.Equal(("1 Harbour St", 1200L), ((string)project["address"], (long)project["area"]));
        // The stored bid date starts with the picked day followed by a space, with a time part
        // after it.
        Assert.StartsWith("2031-05-17 ", (string)project["bidDate"]);
        Assert.Equal("Toronto, Ontario, Canada", Place(project));
        Assert.Equal("Commercial-Office", Building(project));
        // The added collaborator is stored with owner as its specPermission.
        Assert.Equal("partner@harbour.example owner", $"{project["collaborators"][0]["email"]} {project["collaborators"][0]["specPermission"]}");
        // Finish closes the wizard's parent panel and records a project-created analytics event on
        // the server.
        Assert.False(Project.transform.parent.gameObject.activeSelf);
        Assert.Contains(TestHost.Server.AnalyticsEvents, e => e.ToJsonString().Contains("New Project Created"));
    }

    [Fact]
    public void ProjectEditedThroughItsCardKeepsItsPlaceAndBuildingAndTakesTheNewName()
    {
        TestHost.StartMain();
        TestHost.LogIn();
        string name = TestHost.Unique("Ferry Terminal");
        TestHost.Run("press NewProjectButton", "wait", $"set UINewProjectValidator.newProjectNameField \"{name}\"",
            "set UINewProjectValidator.newProjectBidDateField 2030-01-09", "set UINewProjectValidator.newProjectAreaField 300");
        // These row indexes pick a different country, state and city from the first test, giving
        // the place asserted after the edit.
        PickPlace(1, 2, 0);
        Building("BuildingType", 1, 1);
        TestHost.Run("press OnFinishButton", "wait");
        // The id is kept to show that the edit updates the same record instead of creating
        // another.
        string id = Stored(name)["id"].ToString();

        EditCard("ProjectsToggle", name, "EditProject");
        Assert.Equal("Edit Project", Project.panelTitle.text);
        // Edit restores the name, the bid date and the city field from the record.
        Assert.Equal((name, "2030-01-09", "Chicago"), (Project.newProjectNameField.text, Project.newProjectBidDateField.text, Project.locationSelector.citiesField.text));
        // Steps two and three are passed through untouched, so the stored place and building must
        // come back unchanged.
        TestHost.Run($"set UINewProjectValidator.newProjectNameField \"{name} II\"", "press OnContinueButtonStepOne", "wait",
            "press OnContinueButtonStepTwo", "wait", "press OnFinishButton", "wait");

        var project = Stored(name + " II");
        Assert.Equal(id, project["id"].ToString());
        Assert.Equal("Chicago, Illinois, United States", Place(project));
        Assert.Equal("Institutional-Hospital", Building(project));
        Assert.StartsWith("2030-01-09", (string)project["bidDate"]);
    }

    [Fact]
    public void StepsWaitForTheirRequiredFieldsAndAProjectsTypeButNotAMastersPlace()
    {
        TestHost.StartMain();
        TestHost.LogIn();
        TestHost.Run("press NewProjectButton", "wait", "set UINewProjectValidator.newProjectNameField \"  \"", "press OnContinueButtonStepOne", "wait");
        var nameMarker = Project.newProjectNameField.GetComponent<UINewProjectRequiredField>();
        var countryMarker = Project.locationSelector.countriesField.GetComponent<UINewProjectRequiredField>();
        // Only the name marker reads Required; the country marker stays empty while the name is
        // still missing.
        Assert.Equal(("Required", ""), (nameMarker.errorText.text, countryMarker.errorText.text));
        // Selecting the field clears its marker.
        nameMarker.OnSelectField();
        Assert.Equal("", nameMarker.errorText.text);

        TestHost.Run("set UINewProjectValidator.newProjectNameField Depot", "set UINewProjectValidator.newProjectBidDateField 2030-02-02",
            "set UINewProjectValidator.newProjectAreaField 10", "press OnContinueButtonStepOne", "wait");
        Assert.Equal("Required", countryMarker.errorText.text);
        // No Commercial button exists yet, which shows that step two never opened while the
        // country was missing.
        Assert.Equal(0, Project.buildingClassList.Count(b => b.text.text == "Commercial"));
        PickPlace(0, 1, 0);
        // A bid date typed only in part keeps step one open.
        TestHost.Run("set UINewProjectValidator.newProjectBidDateField 2030-02", "press OnContinueButtonStepOne", "wait");
        // Step one stays expanded and step two collapsed.
        Assert.Equal((true, false), (Project.indexControllerStepOne.expandPanel.activeSelf, Project.indexControllerStepTwo.expandPanel.activeSelf));
        TestHost.Run("set UINewProjectValidator.newProjectBidDateField 2030-02-02");
        // Step one done, its back button opens it again.
        TestHost.Run("press OnContinueButtonStepOne", "wait", "press BackToStepOne", "wait");
        // BackToStepOne expands step one again and collapses step two.
        Assert.Equal((true, false), (Project.indexControllerStepOne.expandPanel.activeSelf, Project.indexControllerStepTwo.expandPanel.activeSelf));
        TestHost.Run("press OnContinueButtonStepOne", "wait", "press OnContinueButtonStepTwo");
        // Step two will not continue without a class, and after class index 2 it still will not
        // continue without a type.
        Assert.Equal("Required", Project.buildingClassErrorText.text);
        TestHost.Run("press OnButtonPressed 2", "wait", "press OnContinueButtonStepTwo");
        Assert.Equal("Required", Project.buildingTypeErrorText.text);
        TestHost.Run("press CloseNewProject");

        // Masters need a name and a country only.
        TestHost.Run("press NewMastersButton", "wait", "set UINewMastersValidator.newProjectNameField Standards", "press OnContinueButtonStepOne", "wait");
        // The masters wizard has its own title; with only a name filled in, the country is the
        // field flagged.
        Assert.Equal("Create New Master", Masters.panelTitle.text);
        Assert.Equal("Required", Masters.locationSelector.countriesField.GetComponent<UINewProjectRequiredField>().errorText.text);
    }

    [Fact]
    public void MastersWizardCreatesTheMastersWithItsBuildingAndCollaboratorsAndItsCardEditsIt()
    {
        TestHost.StartMain();
        TestHost.LogIn();
        string name = TestHost.Unique("Clinic Masters");
        TestHost.Run("press NewMastersButton", "wait", $"set UINewMastersValidator.newProjectNameField \"{name}\"");
        PickPlace(0, 2, 1);
        Building("MastersBuildingType", 2, 1);
        // Of the four entries, the second differs from the first only in letter case and the third
        // is not an e-mail address; both are refused, which leaves two tabs.
        foreach (var address in new[] { "lead@clinic.example", "LEAD@clinic.example", "not-an-address", "second@clinic.example" })
            TestHost.Run($"set UINewMastersValidator.collaboratorField {address}", "press AddCollaborator", "wait");
        var tabs = Masters.collaboratorTabHolder.GetComponentsInChildren<UINewMastersCollaboratorTab>();
        Assert.Equal(new[] { "lead@clinic.example", "second@clinic.example" }, tabs.Select(t => t.emailText.text));
        // Setting the first tab's dropdown to option 1 leaves that collaborator out of what Finish
        // stores, so only the second address is saved.
        tabs[0].GetComponentInChildren<TMP_Dropdown>().value = 1;
        TestHost.Run("wait", "press OnFinishButton", "wait");

        var masters = Stored(name);
        // Place rows 0, 2 and 1, with class 2 and type 1, produce the place and building checked
        // here.
        Assert.Equal(("Victoria, British Columbia, Canada", "Residential-Single Family"), (Place(masters), Building(masters)));
        Assert.Equal("second@clinic.example", (string)masters["collaborators"].AsArray().Single()["email"]);

        // Re-saving through the card with steps two and three untouched keeps the place, the
        // building and the one remaining collaborator.
        EditCard("MastersToggle", name, "EditMasters");
        Assert.Equal(("Edit Master", name), (Masters.panelTitle.text, Masters.newProjectNameField.text));
        TestHost.Run($"set UINewMastersValidator.newProjectNameField \"{name} II\"", "press OnContinueButtonStepOne", "wait",
            "press OnContinueButtonStepTwo", "wait", "press OnFinishButton", "wait");
        masters = Stored(name + " II");
        Assert.Equal(("Victoria, British Columbia, Canada", "Residential-Single Family"), (Place(masters), Building(masters)));
        Assert.Equal("second@clinic.example", (string)masters["collaborators"].AsArray().Single()["email"]);
    }

    [Fact]
    public void AMastersMadeWithoutAStateIsStoredWithoutOneAndEdited()
    {
        TestHost.StartMain();
        TestHost.LogIn();
        string name = TestHost.Unique("Washroom Standards");
        // The wizard opened once before and closed: its place starts empty.
        TestHost.Run("press NewMastersButton", "wait", "press CloseNewMasters", "press NewMastersButton", "wait",
            $"set UINewMastersValidator.newProjectNameField \"{name}\"");
        // Only the country is picked, so state and city stay blank.
        PickPlace(0);
        // The masters wizard's step two continues without a class or type being chosen.
        TestHost.Run("press OnContinueButtonStepOne", "wait", "press OnContinueButtonStepTwo", "wait", "press OnFinishButton", "wait");
        var stored = Stored(name);
        Assert.True((bool)stored["isMaster"]);
        // The stored record is marked isMaster, and its province and city come back null.
        Assert.Equal(("Canada", null, null), ((string)stored["location"]["country"]["value"], stored["location"]["province"], stored["location"]["city"]));

        // The host's output is captured so that any exception logged while the wizard fills itself
        // from a record without a state shows up in it.
        string output = TestHost.Run($"press MastersToggle", "wait", $"set UISpecSelectionManager.searchField \"{name}\"", "wait", "press OnEditOptionsButton 0",
            "press EditMasters", "wait");
        Assert.DoesNotContain("Exception", output);
        // The country field is filled and the states field is left empty.
        Assert.Equal(("Canada", ""), (Masters.locationSelector.countriesField.text, Masters.locationSelector.statesField.text));
        TestHost.Run($"set UINewMastersValidator.newProjectNameField \"{name} B\"", "press OnContinueButtonStepOne", "wait",
            "press OnContinueButtonStepTwo", "wait", "press OnFinishButton", "wait");
        // Saving the edit keeps the missing levels missing, so Place prints them as empty.
        Assert.Equal(", , Canada", Place(Stored(name + " B")));
    }

    [Fact]
    public void LocationListsFilterByPrefixAndAnUnknownCountryLocksTheLowerLevels()
    {
        TestHost.StartMain();
        TestHost.LogIn();
        // Once the country is set, typing into statesField's text filters the state rows.
        TestHost.Run("press NewProjectButton", "wait", "set UINewProjectValidator.locationSelector.countriesField Canada", "wait",
            "set UINewProjectValidator.locationSelector.statesField.text b");
        var shown = Project.locationSelector.stateItemListTransform.GetComponentsInChildren<UIRegistrationListItem>().Select(r => r.listItemName.text);
        // A lower-case b still matches British Columbia, so the filter ignores letter case and
        // keeps names that begin with the typed text; the states list's toggle turns on to show
        // them.
        Assert.Equal(new[] { "British Columbia" }, shown);
        Assert.True(Project.locationSelector.statesDropdownListToggle.isOn);

        // Picking a state's row fills the field and loads its cities.
        TestHost.Run("press \"StateItem(Clone)\" 0", "wait");
        Assert.Equal("British Columbia", Project.locationSelector.statesField.text);
        // Picking a state enables the city field and loads that state's cities.
        Assert.True(Project.locationSelector.citiesField.interactable);
        Assert.Equal(new[] { "Vancouver", "Victoria" }, Project.locationSelector.cityItemListTransform.GetComponentsInChildren<UIRegistrationListItem>().Select(r => r.listItemName.text));

        TestHost.Run("set UINewProjectValidator.locationSelector.countriesField Atlantis", "wait");
        // A country name not in the list clears the selected country, empties the state field and
        // disables both lower fields, so state validation then fails.
        Assert.Null(Project.locationSelector.selectedCountry);
        Assert.Equal("", Project.locationSelector.statesField.text);
        Assert.False(Project.locationSelector.statesField.interactable);
        Assert.False(Project.locationSelector.citiesField.interactable);
        Assert.False(Project.locationSelector.ValidateStateSelection());
    }
}
