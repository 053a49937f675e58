using System.Linq;
using System.Text.Json.Nodes;
using DORRATEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The spec list's project and masters wizards: step one's fields with the date picker and the
/// country, state and city pickers, step two's building class and type buttons, step three's
/// collaborators, and what the server stores at the end; the fields' required markers.
/// </summary>
public class WizardTests
{
    static UINewProjectValidator Project => TestHost.Find<UINewProjectValidator>();
    static UINewMastersValidator Masters => TestHost.Find<UINewMastersValidator>();

    // The spec list's new-project (or new-masters) button: the wizard's window opens.
    static void Open(Component wizard)
    {
        wizard.transform.parent.gameObject.SetActive(true);
        TestHost.Run("wait");
    }

    // The place typed into the wizard's location fields, each picked as its editing ends.
    static void TypeLocation(string wizard, string country, string state = null, string city = null)
    {
        TestHost.Run($"set {wizard}.locationSelector.countriesField \"{country}\"", "wait");
        if (state != null) TestHost.Run($"set {wizard}.locationSelector.statesField \"{state}\"", "wait");
        if (city != null) TestHost.Run($"set {wizard}.locationSelector.citiesField \"{city}\"", "wait");
    }

    static JsonObject Stored(string name) => TestHost.Server.Projects.Values.Single(p => (string)p.Data["name"] == name).Data;

    [Fact]
    public void NewProjectWizardCreatesTheProjectWithItsPlaceBuildingAndCollaborator()
    {
        TestHost.StartMain();
        TestHost.LogIn();
        string name = TestHost.Unique("Harbour Clinic");
        Open(Project);
        Assert.Equal("Create New Project", Project.panelTitle.text);
        TestHost.Run($"set UINewProjectValidator.newProjectNameField \"{name}\"", "set UINewProjectValidator.newProjectAddressField \"1 Harbour St\"",
            "set UINewProjectValidator.newProjectAreaField 1200", "call UINewProjectValidator.OnBidDatePressed",
            "call UIDatePickerManager.OnYearEdit 2031", "call UIDatePickerManager.SetSelectedMonth 5 true");
        var picker = TestHost.Find<UIDatePickerManager>();
        picker.dayButtonsContainer.GetComponentsInChildren<Button>().Single(day => day.GetComponentInChildren<TMP_Text>().text == "17").onClick.Invoke();
        Assert.Equal("2031-05-17", Project.newProjectBidDateField.text);
        Assert.False(picker.transform.parent.gameObject.activeSelf);
        TypeLocation("UINewProjectValidator", "canada", "Ontario", "toronto");

        TestHost.Run("call UINewProjectValidator.OnContinueButtonStepOne", "wait");
        Assert.Equal(new[] { "Commercial", "Institutional", "Residential" }, Project.buildingClassList.Select(b => b.text.text));
        Project.buildingClassList[0].GetComponentInChildren<Button>().onClick.Invoke();
        TestHost.Run("wait");
        var types = Project.buildingTypeListTransform.GetComponentsInChildren<UIBuildingTypeButton>();
        Assert.Equal(new[] { "Office", "Retail", "Hospitality" }, types.Select(t => t.text.text));
        types[0].OnButtonPressed();
        TestHost.Run("call UINewProjectValidator.OnContinueButtonStepTwo", "call UINewProjectValidator.AddCollaborator partner@harbour.example", "wait",
            "call UINewProjectValidator.OnFinishButton", "wait");

        var project = Stored(name);
        Assert.Equal("1 Harbour St", (string)project["address"]);
        Assert.Equal(1200, (long)project["area"]);
        Assert.StartsWith("2031-05-17 ", (string)project["bidDate"]);
        Assert.Equal("Toronto, Ontario, Canada", $"{project["location"]["city"]["value"]}, {project["location"]["province"]["value"]}, {project["location"]["country"]["value"]}");
        Assert.Equal("Commercial-Office", $"{project["building"]["buildingClasses"][0]["value"]}-{project["building"]["buildingClasses"][0]["buildingTypes"][0]["value"]}");
        Assert.Equal("partner@harbour.example owner", $"{project["collaborators"][0]["email"]} {project["collaborators"][0]["specPermission"]}");
        Assert.False(Project.transform.parent.gameObject.activeSelf);
        Assert.Contains(TestHost.Server.AnalyticsEvents, e => e.ToJsonString().Contains("New Project Created"));
    }

    [Fact]
    public void EditedProjectKeepsItsPlaceAndBuildingAndTakesTheNewName()
    {
        TestHost.StartMain();
        TestHost.LogIn();
        string name = TestHost.Unique("Ferry Terminal");
        Open(Project);
        TestHost.Run($"set UINewProjectValidator.newProjectNameField \"{name}\"", "set UINewProjectValidator.newProjectBidDateField 2030-01-09",
            "set UINewProjectValidator.newProjectAreaField 300");
        TypeLocation("UINewProjectValidator", "United States", "Illinois", "Chicago");
        TestHost.Run("call UINewProjectValidator.OnContinueButtonStepOne", "wait");
        Project.buildingClassList[1].GetComponentInChildren<Button>().onClick.Invoke();
        TestHost.Run("wait");
        Project.buildingTypeListTransform.GetComponentsInChildren<UIBuildingTypeButton>()[1].OnButtonPressed();
        TestHost.Run("call UINewProjectValidator.OnContinueButtonStepTwo", "call UINewProjectValidator.OnFinishButton", "wait");
        string id = Stored(name)["id"].ToString();

        // The project row's edit option, then the wizard again: it opens filled in.
        TestHost.Find<UISpecSelectionManager>().ShowEditProjectOptions(id, TestHost.Find<UISpecSelectionManager>().transform);
        Open(Project);
        Assert.Equal("Edit Project", Project.panelTitle.text);
        Assert.Equal(name, Project.newProjectNameField.text);
        Assert.Equal("2030-01-09", Project.newProjectBidDateField.text);
        Assert.Equal("Chicago", Project.locationSelector.citiesField.text);
        TestHost.Run($"set UINewProjectValidator.newProjectNameField \"{name} II\"", "call UINewProjectValidator.OnContinueButtonStepOne", "wait");
        TestHost.Run("call UINewProjectValidator.OnContinueButtonStepTwo", "call UINewProjectValidator.OnFinishButton", "wait");

        var project = Stored(name + " II");
        Assert.Equal(id, project["id"].ToString());
        Assert.Equal("Chicago", (string)project["location"]["city"]["value"]);
        Assert.Equal("Institutional-Hospital", $"{project["building"]["buildingClasses"][0]["value"]}-{project["building"]["buildingClasses"][0]["buildingTypes"][0]["value"]}");
        Assert.StartsWith("2030-01-09", (string)project["bidDate"]);
    }

    [Fact]
    public void StepsWaitForTheirRequiredFieldsAndAProjectsTypeButNotAMastersPlace()
    {
        TestHost.StartMain();
        TestHost.LogIn();
        Open(Project);
        TestHost.Run("set UINewProjectValidator.newProjectNameField \"  \"", "call UINewProjectValidator.OnContinueButtonStepOne", "wait");
        var nameMarker = Project.newProjectNameField.GetComponent<UINewProjectRequiredField>();
        var countryMarker = Project.locationSelector.countriesField.GetComponent<UINewProjectRequiredField>();
        Assert.Equal("Required", nameMarker.errorText.text);
        Assert.Equal("", countryMarker.errorText.text);
        nameMarker.OnSelectField();
        Assert.Equal("", nameMarker.errorText.text);

        TestHost.Run("set UINewProjectValidator.newProjectNameField Depot", "set UINewProjectValidator.newProjectBidDateField 2030-02-02",
            "set UINewProjectValidator.newProjectAreaField 10", "call UINewProjectValidator.OnContinueButtonStepOne", "wait");
        Assert.Equal("Required", countryMarker.errorText.text);
        Assert.Equal(0, Project.buildingClassList.Count(b => b.text.text == "Commercial"));
        TypeLocation("UINewProjectValidator", "Canada", "Quebec", "Montreal");
        TestHost.Run("call UINewProjectValidator.OnContinueButtonStepOne", "wait", "call UINewProjectValidator.OnContinueButtonStepTwo");
        Assert.Equal("Required", Project.buildingClassErrorText.text);
        Project.buildingClassList[2].GetComponentInChildren<Button>().onClick.Invoke();
        TestHost.Run("wait", "call UINewProjectValidator.OnContinueButtonStepTwo");
        Assert.Equal("Required", Project.buildingTypeErrorText.text);
        Project.transform.parent.gameObject.SetActive(false);

        // Masters need a name and a country only.
        string masters = TestHost.Unique("Washroom Standards");
        Open(Masters);
        Assert.Equal("Create New Master", Masters.panelTitle.text);
        TestHost.Run($"set UINewMastersValidator.newProjectNameField \"{masters}\"", "call UINewMastersValidator.OnContinueButtonStepOne", "wait");
        Assert.Equal("Required", Masters.locationSelector.countriesField.GetComponent<UINewProjectRequiredField>().errorText.text);
        TypeLocation("UINewMastersValidator", "Canada");
        TestHost.Run("call UINewMastersValidator.OnContinueButtonStepOne", "wait", "call UINewMastersValidator.OnContinueButtonStepTwo",
            "call UINewMastersValidator.OnFinishButton", "wait");
        var stored = Stored(masters);
        Assert.True((bool)stored["isMaster"]);
        Assert.Equal("Canada", (string)stored["location"]["country"]["value"]);
        Assert.Null((string)stored["location"]["province"]["value"]);
    }

    [Fact]
    public void MastersWizardCreatesTheMastersWithItsBuildingAndCollaborators()
    {
        TestHost.StartMain();
        TestHost.LogIn();
        string name = TestHost.Unique("Clinic Masters");
        Open(Masters);
        TestHost.Run($"set UINewMastersValidator.newProjectNameField \"{name}\"");
        TypeLocation("UINewMastersValidator", "Canada", "British Columbia", "Victoria");
        TestHost.Run("call UINewMastersValidator.OnContinueButtonStepOne", "wait");
        Masters.buildingClassList[2].GetComponentInChildren<Button>().onClick.Invoke();
        TestHost.Run("wait");
        Masters.buildingTypeListTransform.GetComponentsInChildren<UIMastersBuildingTypeButton>()[1].OnButtonPressed();
        TestHost.Run("call UINewMastersValidator.OnContinueButtonStepTwo", "call UINewMastersValidator.AddCollaborator lead@clinic.example",
            "call UINewMastersValidator.AddCollaborator LEAD@clinic.example", "call UINewMastersValidator.AddCollaborator not-an-address",
            "call UINewMastersValidator.AddCollaborator second@clinic.example", "wait");
        var tabs = Masters.collaboratorTabHolder.GetComponentsInChildren<UINewMastersCollaboratorTab>();
        Assert.Equal(new[] { "lead@clinic.example", "second@clinic.example" }, tabs.Select(t => t.emailText.text));
        tabs[0].OnChangePermissions(1);
        TestHost.Run("wait", "call UINewMastersValidator.OnFinishButton", "wait");

        var masters = Stored(name);
        Assert.Equal("Victoria", (string)masters["location"]["city"]["value"]);
        Assert.Equal("Residential-Single Family", $"{masters["building"]["buildingClasses"][0]["value"]}-{masters["building"]["buildingClasses"][0]["buildingTypes"][0]["value"]}");
        Assert.Equal("second@clinic.example", (string)masters["collaborators"].AsArray().Single()["email"]);
    }

    [Fact]
    public void LocationListsFilterByPrefixAndAnUnknownCountryLocksTheLowerLevels()
    {
        TestHost.StartMain();
        TestHost.LogIn();
        Open(Project);
        TypeLocation("UINewProjectValidator", "Canada");
        TestHost.Run("set UINewProjectValidator.locationSelector.statesField.text b");
        var shown = Project.locationSelector.stateItemListTransform.GetComponentsInChildren<UIRegistrationListItem>().Select(r => r.listItemName.text);
        Assert.Equal(new[] { "British Columbia" }, shown);
        Assert.True(Project.locationSelector.statesDropdownListToggle.isOn);

        // Picking a state's row fills the field and loads its cities.
        Project.locationSelector.stateItemListTransform.GetComponentInChildren<UIRegistrationListItem>().SetSelectedState();
        TestHost.Run("wait");
        Assert.Equal("British Columbia", Project.locationSelector.statesField.text);
        Assert.True(Project.locationSelector.citiesField.interactable);
        Assert.Equal(new[] { "Vancouver", "Victoria" }, Project.locationSelector.cityItemListTransform.GetComponentsInChildren<UIRegistrationListItem>().Select(r => r.listItemName.text));

        TypeLocation("UINewProjectValidator", "Atlantis");
        Assert.Null(Project.locationSelector.selectedCountry);
        Assert.Equal("", Project.locationSelector.statesField.text);
        Assert.False(Project.locationSelector.statesField.interactable);
        Assert.False(Project.locationSelector.citiesField.interactable);
        Assert.False(Project.locationSelector.ValidateStateSelection());
    }
}
