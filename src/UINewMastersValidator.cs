/*
 * Runs a two-step form that builds a new "master" project or edits an existing one, then hands the
 * result to the spec selection manager. Step one takes a name and a country, with an optional
 * state and city, from the location selector. Step two fetches building classes and types from the
 * remote data service, and a collaborator list is built alongside. A non-empty mastersToEdit on
 * the spec selection manager switches the form into edit mode: the project is fetched when the
 * form is enabled, its saved choices are preselected, and on finish the edits are copied back onto
 * it. Disabling the form clears every field and resets mastersToEdit.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TaltaTia.Remote.Types;

/// <summary>
/// Collects the form's input into newProject (create mode) or editedMaster (edit mode); the button
/// and tab components receive this instance through SetData and Init.
/// </summary>
public class UINewMastersValidator : MonoBehaviour {
    public UISpecSelectionManager specSelectionManager;
    public UINewProjectIndexController indexControllerStepOne, indexControllerStepTwo;
    public UIDatePickerManager datePickerManager;

    public TMP_Text panelTitle;
    public TMP_InputField newProjectNameField;
    public GameObject basicDetailsPanel;
    public GameObject buildingDetailsPanel;
    public GameObject loadingPanel;

    public UILocationSelection locationSelector;

    [Header("Building Info")]
    [Space(10)]
    public TMP_Text buildingClassErrorText;
    public TMP_Text buildingTypeErrorText;
    public GameObject buildingTypePrefab;
    public Transform buildingTypeListTransform;
    public Scrollbar buildingInfoScrollbar;
    public List<UIMastersBuildingClassButton> buildingClassList;

    [Header("Collaborator Info")]
    public TMP_InputField collaboratorField;
    public GameObject collaboratorEmailButtonPrefab;
    public GameObject collaboratorTabPrefab;
    public Transform collaboratorEmailButtonHolder;
    public Transform collaboratorTabHolder;

    [Header("Colours")]
    public PaletteColor NeutralColor;
    public PaletteColor SelectedColor;
    public PaletteColor InvalidColor;

    /// <summary>
    /// Each colour is resolved from its palette entry on every read, so palette changes apply
    /// without caching.
    /// </summary>
    public Color neutralColour => DORRATEC.WhiteLabelConfig.GetColor(NeutralColor);
    public Color selectedColour => DORRATEC.WhiteLabelConfig.GetColor(SelectedColor);
    public Color invalidColour => DORRATEC.WhiteLabelConfig.GetColor(InvalidColor);

    // Info
    private ProjectInfo newProject = new ProjectInfo();
    /// <summary>
    /// Holds the building type buttons instantiated for the current class; they are destroyed and
    /// rebuilt whenever the class changes.
    /// </summary>
    private List<UIMastersBuildingTypeButton> buildingTypeList = new List<UIMastersBuildingTypeButton>();
    private List<ListItem> allBuildingClasses = new List<ListItem>();
    private List<ListItem> allBuildingTypes = new List<ListItem>();
    private ListItem selectedBuildingClass = new ListItem();
    private ListItem selectedBuildingType = new ListItem();
    /// <summary>
    /// Counter for type-list fetches; each fetch takes the next value so only the latest response
    /// is applied.
    /// </summary>
    private int buildingTypeRequest = 0;
    /// <summary>
    /// These lists run parallel to collaborators: index i in each refers to the same collaborator,
    /// which is why every removal reindexes the remaining tabs.
    /// </summary>
    private List<UINewMastersCollaboratorTab> collaboratorEmailButtons = new List<UINewMastersCollaboratorTab>(), collaboratorTabs = new List<UINewMastersCollaboratorTab>();
    private List<CollaboratorInfo> collaborators = new List<CollaboratorInfo>();

    // Editing
    private ProjectResult editedMaster = new ProjectResult();

    /// <summary>
    /// These are used as the panel title, chosen by whether a master is being edited.
    /// </summary>
    LocalizedString editMaster = "Edit Master";
    LocalizedString createMaster = "Create New Master";

    /// <summary>
    /// In edit mode the project is fetched by its id, one frame is awaited, and the first project
    /// in the payload is loaded into the name field and the location selector before the dropdowns
    /// are set up.
    /// </summary>
    private async void OnEnable() {
        if (!string.IsNullOrEmpty(specSelectionManager.mastersToEdit)) {
            loadingPanel.SetActive(true);
            panelTitle.text = editMaster;
            var mastersResponse = await DORRATEC.UIManager.Instance.remoteDataService.GetMastersProjectResponseAsync(specSelectionManager.mastersToEdit);
            await new WaitForEndOfFrame();
            editedMaster = mastersResponse.payload.project.project[0];
            newProjectNameField.text = editedMaster.name;
            locationSelector.editedProjectLocation = editedMaster?.location;
        } else {
            panelTitle.text = createMaster;
            loadingPanel.SetActive(false);
        }

        locationSelector.SetDropdownLocations();
        locationSelector.GetAllCountries();
        locationSelector.CloseAllDropdowns();
        loadingPanel.SetActive(false);
    }

    /// <summary>
    /// Clearing mastersToEdit here means the next enable starts in create mode unless the caller
    /// sets it again.
    /// </summary>
    private void OnDisable() {
        specSelectionManager.mastersToEdit = "";

        loadingPanel.SetActive(false);
        ClearFields();
        indexControllerStepOne.ResetToExpand(true);
        indexControllerStepTwo.ResetToCollapse(false);
    }

    /// <summary>
    /// Deselects any type buttons before destroying them and clears both error texts and all
    /// collaborators.
    /// </summary>
    public void ClearFields() {
        newProjectNameField.text = "";
        locationSelector.ClearAllLocations();
        foreach (var buildingTypeButton in buildingTypeList) {
            buildingTypeButton.OnButtonPressed(false);
        }
        buildingClassErrorText.text = "";
        buildingTypeErrorText.text = "";
        ClearBuildingTypes();
        ClearAllCollaborators();
    }

    #region Step 1 - Name and Location

    public void SetNewMastersName(string name) {
        newProject.name = name;
    }

    public void OnContinueButtonStepOne() {
        // IsNullOrWhiteSpace also covers the empty case, so a name of only spaces is rejected;
        // only the name field is flagged here when validation fails.
        if (string.IsNullOrEmpty(newProjectNameField.text) || string.IsNullOrWhiteSpace(newProjectNameField.text) || !locationSelector.ValidateCountrySelection()) {
            if (string.IsNullOrEmpty(newProjectNameField.text) || string.IsNullOrWhiteSpace(newProjectNameField.text)) {
                newProjectNameField.GetComponent<UINewMastersRequiredField>().ShowError();
            }

            return;
        }

        SetNewMastersName(newProjectNameField.text);

        // The country is read without a null check because ValidateCountrySelection passed above.
        newProject.countryId = locationSelector.selectedCountry.id;
        newProject.countryValue = locationSelector.selectedCountry.value;
        if (locationSelector.selectedState != null) {
            newProject.provinceId = locationSelector.selectedState.id;
            newProject.provinceValue = locationSelector.selectedState.value;
            Debug.Log($"set state to be {locationSelector.selectedState.value}");
        } else {
            // A province id of 0 means no province; OnFinishButton relies on ids above 0 to decide
            // whether to write one.
            newProject.provinceId = 0;
            newProject.provinceValue = null;
        }
        if (locationSelector.selectedCity != null) {
            newProject.cityId = locationSelector.selectedCity.id;
            newProject.cityValue = locationSelector.selectedCity.value;
            Debug.Log($"set city to be {locationSelector.selectedCity.value}");
        } else {
            newProject.cityId = 0;
            newProject.cityValue = null;
        }

        locationSelector.CloseAllDropdowns();

        // The class fetch is not awaited, so the step panels expand and collapse while the buttons
        // are still being filled.
        GetAllBuildingClasses();
        indexControllerStepOne.Expand(true);
        indexControllerStepTwo.Collapse(true);
    }

    #endregion

    #region Step 2 - Building Class and Type

    /// <summary>
    /// Resets the chosen class, then fills the fixed set of class buttons in order; with 5 classes
    /// and 4 buttons only the first 4 classes get a button, and with 3 classes the fourth button
    /// keeps its earlier data.
    /// </summary>
    public async void GetAllBuildingClasses() {
        // Take existing values, set to null, re-assign when the new building class api is returned

        newProject.buildingClassId = 0;
        newProject.buildingClassValue = null;

        var buildingClassResponse = await DORRATEC.UIManager.Instance.remoteDataService.GetBuildingClassListAsync();

        allBuildingClasses = buildingClassResponse.ToList();

        for (int i = 0; i < Mathf.Min(allBuildingClasses.Count, buildingClassList.Count); i++) {
            buildingClassList[i].SetData(allBuildingClasses[i].value, allBuildingClasses[i].id, this);
            buildingClassList[i].OnButtonPressed(false);
            Debug.Log($"{buildingClassList[i].text.text} set to false");
        }
        if (!string.IsNullOrEmpty(specSelectionManager.mastersToEdit) && editedMaster.building != null && editedMaster.building.buildingClasses != null && editedMaster.building.buildingClasses.Length > 0) {
            // FindIndex returns -1 when no button carries the saved class id, so nothing is
            // preselected in that case.
            int index = buildingClassList.FindIndex((x) => x.id == editedMaster.building.buildingClasses[0].id);
            if (index >= 0) {
                buildingClassList[index].OnButtonPressed(true);
                Debug.Log($"{buildingClassList[index].text.text} set to true");
            }
        }
    }

    /// <summary>
    /// Clears the old type buttons and the chosen type before fetching the types of the given
    /// class, then makes a button per type.
    /// </summary>
    public async void GetAllBuildingTypes(string buildingClassId) {
        ClearBuildingTypes();

        newProject.buildingTypeId = 0;
        newProject.buildingTypeValue = null;

        // Example: clicking class A (request 1) and then class B (request 2) before A's response
        // arrives makes A's response compare 1 to 2 and return, so B's types are the only ones
        // shown.
        int request = ++buildingTypeRequest;
        var buildingTypeResponse = await DORRATEC.UIManager.Instance.remoteDataService.GetBuildingTypeListAsync(buildingClassId);
        // Only the most recent request fills the type list.
        if (request != buildingTypeRequest)
            return;

        allBuildingTypes = buildingTypeResponse.ToList();

        foreach (var type in allBuildingTypes) {
            UIMastersBuildingTypeButton btn = Instantiate(buildingTypePrefab, buildingTypeListTransform).GetComponent<UIMastersBuildingTypeButton>();
            btn.SetData(type.value, type.id, this);
            btn.OnButtonPressed(false);
            buildingTypeList.Add(btn);
        }

        // The saved type is only preselected when the class now selected is the master's saved
        // class, so switching to another class leaves every type unselected.
        if (buildingTypeList.Count > 0 && !string.IsNullOrEmpty(specSelectionManager.mastersToEdit) && editedMaster.building != null && editedMaster.building.buildingClasses.Length > 0 && editedMaster.building.buildingClasses[0].buildingTypes != null && editedMaster.building.buildingClasses[0].buildingTypes.Length > 0 && editedMaster.building.buildingClasses[0].id == selectedBuildingClass.id) {
            int index = buildingTypeList.FindIndex((x) => x.id == editedMaster.building.buildingClasses[0].buildingTypes[0].id);
            if (index < buildingTypeList.Count && index >= 0) {
                buildingTypeList[index].OnButtonPressed(true);
            }
        }
    }

    /// <summary>
    /// Walks backwards through the buttons and clears both the button list and the type data, so a
    /// later SetNewMastersBuildingType finds nothing until new types arrive.
    /// </summary>
    private void ClearBuildingTypes() {
        for (int i = buildingTypeList.Count - 1; i > -1; i--) {
            Destroy(buildingTypeList[i].gameObject);
        }
        buildingTypeList.Clear();
        allBuildingTypes.Clear();
    }

    /// <summary>
    /// An id not found among the fetched classes deselects every class button and empties the class
    /// and the type list.
    /// </summary>
    public void SetNewMastersBuildingClass(long id) {
        selectedBuildingClass = allBuildingClasses.Find((x) => x.id == id);
        if (selectedBuildingClass == null) {
            foreach (var building in buildingClassList) {
                building.OnButtonPressed(false);
            }
            newProject.buildingClassId = 0;
            newProject.buildingClassValue = null;
            ClearBuildingTypes();
            return;
        }

        // Choosing a class drops any previously chosen type, since types belong to a single class.
        selectedBuildingType = null;

        foreach (var building in buildingClassList) {
            if (building.id != id)
                building.OnButtonPressed(false);
        }

        // The async call runs up to its first await before returning, so the type list and type id
        // are already cleared when the class id is written below.
        GetAllBuildingTypes(id.ToString());

        newProject.buildingClassId = selectedBuildingClass.id;
        newProject.buildingClassValue = selectedBuildingClass.value;
    }

    /// <summary>
    /// Works like the class selection: an unknown id deselects every type and empties the type
    /// fields, a known one deselects the other buttons and stores the type.
    /// </summary>
    public void SetNewMastersBuildingType(long id) {
        selectedBuildingType = allBuildingTypes.Find((x) => x.id == id);
        if (selectedBuildingType == null) {
            foreach (var building in buildingTypeList) {
                building.OnButtonPressed(false);
            }
            newProject.buildingTypeId = 0;
            newProject.buildingTypeValue = null;
            return;
        }

        foreach (var building in buildingTypeList) {
            if (building.id != id)
                building.OnButtonPressed(false);
        }

        newProject.buildingTypeId = selectedBuildingType.id;
        newProject.buildingTypeValue = selectedBuildingType.value;
    }

    #endregion

    #region Step 3 - Collaborators

    /// <summary>
    /// In edit mode each saved email goes through AddCollaborator, whose case-insensitive duplicate
    /// check keeps a second press from adding the same people twice.
    /// </summary>
    public void OnContinueButtonStepTwo() {
        // get collaborator data if edit
        if (!string.IsNullOrEmpty(specSelectionManager.mastersToEdit) && editedMaster.collaborators != null) {
            foreach (var c in editedMaster.collaborators) {
                AddCollaborator(c.email);
            }
        }

        indexControllerStepTwo.Expand(true);
    }

    public async void AddCollaborator(string email) {
        collaboratorField.text = "";
        if (string.IsNullOrEmpty(email) || string.IsNullOrWhiteSpace(email) || collaborators.FindIndex((CollaboratorInfo x) => string.Equals(x.email.ToLower(), email.ToLower())) > -1 || email.IndexOf("@") <= 0 || email.LastIndexOf(".") <= (email.IndexOf("@") + 1) || email.LastIndexOf(".") >= email.Length - 1)
            return;

        // The collaborator panel is shown when the first collaborator is added and hidden again
        // when the list empties.
        if (collaborators.Count < 1)
            collaboratorTabHolder.parent.gameObject.SetActive(true);

        // Every new collaborator starts with the "owner" permission.
        CollaboratorInfo newCollaborator = new CollaboratorInfo(email, "owner");
        collaborators.Add(newCollaborator);
        var collaboratorButton = Instantiate(collaboratorTabPrefab, collaboratorTabHolder).GetComponent<UINewMastersCollaboratorTab>();
        // The index given to both the tab and the email button is the collaborator's position in
        // collaborators, matching its slot in the parallel lists.
        collaboratorButton.Init(email, collaborators.Count - 1, this);
        collaboratorTabs.Add(collaboratorButton);

        var emailButton = Instantiate(collaboratorEmailButtonPrefab, collaboratorEmailButtonHolder).GetComponent<UINewMastersCollaboratorTab>();
        emailButton.Init(email, collaborators.Count - 1, this);
        collaboratorEmailButtons.Add(emailButton);

        // Toggle the layout settings across frames so the layout groups rebuild correctly

        collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = true;
        await new WaitForEndOfFrame();
        collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = false;
        collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.FixedRowCount;
        await new WaitForEndOfFrame();
        collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.Flexible;
    }

    /// <summary>
    /// Permission 0 sets the collaborator to "owner"; any other value removes the collaborator.
    /// Example: removing index 1 of three renumbers the remaining tabs from 0 and 2 to 0 and 1, and
    /// the same is done for the email buttons.
    /// </summary>
    public async void ChangeCollaboratorPermission(int index, int permission) {
        if (permission == 0) {
            collaborators[index].specPermission = "owner";
        } else {
            Destroy(collaboratorTabs[index].gameObject);
            collaboratorTabs.RemoveAt(index);
            for (int c = 0; c < collaboratorTabs.Count; c++) {
                collaboratorTabs[c].UpdateIndex(c);
            }
            collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = true;
            await new WaitForEndOfFrame();
            collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = false;

            Destroy(collaboratorEmailButtons[index].gameObject);
            collaboratorEmailButtons.RemoveAt(index);
            for (int c = 0; c < collaboratorEmailButtons.Count; c++) {
                collaboratorEmailButtons[c].UpdateIndex(c);
            }
            collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.FixedRowCount;
            await new WaitForEndOfFrame();
            collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.Flexible;

            // The collaborator entry is removed only after both layout passes have run, a couple
            // of frames after its tab and email button are gone.
            collaborators.RemoveAt(index);

            if (collaborators.Count < 1)
                collaboratorTabHolder.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Destroys the tabs and email buttons from the end down, runs the same two layout passes as
    /// AddCollaborator, then hides the panel and empties the list.
    /// </summary>
    public async void ClearAllCollaborators() {
        for (int i = collaboratorTabs.Count - 1; i > -1; i--) {
            Destroy(collaboratorEmailButtons[i].gameObject);
            collaboratorEmailButtons.RemoveAt(i);
            Destroy(collaboratorTabs[i].gameObject);
            collaboratorTabs.RemoveAt(i);
        }
        collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = true;
        await new WaitForEndOfFrame();
        collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = false;
        collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.FixedRowCount;
        await new WaitForEndOfFrame();
        collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.Flexible;
        collaboratorTabHolder.parent.gameObject.SetActive(false);
        collaborators.Clear();
    }

    #endregion

    /// <summary>
    /// Copies the collaborators into newProject, then either applies the form to editedMaster or
    /// submits newProject; both paths reset the step panels and close the parent object.
    /// </summary>
    public void OnFinishButton() {
        newProject.collaborators = collaborators.ToArray();

        if (!string.IsNullOrEmpty(specSelectionManager.mastersToEdit)) {
            editedMaster.name = newProject.name;
            editedMaster.location.country.id = newProject.countryId;
            editedMaster.location.country.value = newProject.countryValue;
            // A province or city id of 0 writes null, so the edited location drops any value it
            // had before.
            if (newProject.provinceId > 0) {
                editedMaster.location.province = new TaltaTia.Remote.Types.LocationItem();
                editedMaster.location.province.id = newProject.provinceId;
                editedMaster.location.province.value = newProject.provinceValue;
            } else {
                editedMaster.location.province = null;
            }
            if (newProject.cityId > 0) {
                editedMaster.location.city = new TaltaTia.Remote.Types.LocationItem();
                editedMaster.location.city.id = newProject.cityId;
                editedMaster.location.city.value = newProject.cityValue;
            } else {
                editedMaster.location.city = null;
            }

            if (editedMaster.building == null) {
                editedMaster.building = new BuildingClassContainer();
            }
            // A class id of 0 means no class was chosen and leaves an empty class array; otherwise
            // the array is replaced by a single entry.
            if (newProject.buildingClassId > 0) {
                editedMaster.building.buildingClasses = new BuildingClassItem[] {
                    new BuildingClassItem()
                };
                editedMaster.building.buildingClasses[0].id = newProject.buildingClassId;
                editedMaster.building.buildingClasses[0].value = newProject.buildingClassValue;
                // A type is only written when the class id is not 7 and a type was chosen;
                // otherwise no type array is assigned to the new class entry.
                if (newProject.buildingClassId != 7 && newProject.buildingTypeId > 0) {
                    editedMaster.building.buildingClasses[0].buildingTypes = new BuildingTypeItem[] {
                    new BuildingTypeItem()
                };
                    editedMaster.building.buildingClasses[0].buildingTypes[0].id = newProject.buildingTypeId;
                    editedMaster.building.buildingClasses[0].buildingTypes[0].value = newProject.buildingTypeValue;
                }
            } else {
                editedMaster.building.buildingClasses = new BuildingClassItem[0];
            }

            // must do this as usually masters projects has no collaborator data and would otherwise return null
            editedMaster.collaborators =  new CollaboratorData[0];
            // Converts each collaborator into CollaboratorData, keeping its email and permission.
            List<CollaboratorData> collaboratorData = new List<CollaboratorData>();
            for (int i = 0; i < collaborators.Count; i++) {
                var c = new CollaboratorData();
                c.email = collaborators[i].email;
                c.specPermission = collaborators[i].specPermission;
                collaboratorData.Add(c);
            }
            editedMaster.collaborators = collaboratorData.ToArray();

            specSelectionManager.OnEditMastersButton(editedMaster);
            indexControllerStepOne.ResetToExpand(true);
            indexControllerStepTwo.ResetToCollapse(false);
            this.transform.parent.gameObject.SetActive(false);
        } else {
            // In create mode newProject is logged as JSON and passed on as it stands.
            Debug.Log("Masters is \n" + JsonConvert.SerializeObject(newProject));
            specSelectionManager.OnCreateNewMastersButton(newProject);
            indexControllerStepOne.ResetToExpand(true);
            indexControllerStepTwo.ResetToCollapse(false);
            this.transform.parent.gameObject.SetActive(false);
        }
    }
}
