using System;
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using I2.Loc;
using System.Linq;

/// <summary>
/// Validates data input into the new project info panels.
/// </summary>
public class UINewProjectValidator : MonoBehaviour
{
    /// <summary>
    /// Gets neutral color corresponding to DORRATEC white label config.
    /// </summary>
    public Color neutralColour { get { return DORRATEC.WhiteLabelConfig.GetColor(NeutralColor); } }

    /// <summary>
    /// Gets color for selected state corresponding to DORRATEC white label config.
    /// </summary>
    public Color selectedColour { get { return DORRATEC.WhiteLabelConfig.GetColor(SelectedColor); } }

    /// <summary>
    /// Gets color for invalid state corresponding to DORRATEC white label config.
    /// </summary>
    public Color invalidColour { get { return DORRATEC.WhiteLabelConfig.GetColor(InvalidColor); } }

    /// <summary>
    /// The specification selection manager.
    /// </summary>
    public UISpecSelectionManager specSelectionManager;
    /// <summary>
    /// Controls state of step one of new project creation.
    /// </summary>
    public UINewProjectIndexController indexControllerStepOne;
    /// <summary>
    /// Controls state of step two of new project creation.
    /// </summary>
    public UINewProjectIndexController indexControllerStepTwo;
    /// <summary>
    /// Initiates and sets the value of the datepicker.
    /// </summary>
    public UIDatePickerManager datePickerManager;

    /// <summary>
    /// New project panel title
    /// </summary>
    public TMP_Text panelTitle;
    /// <summary>
    /// Input field for new project name.
    /// </summary>
    public TMP_InputField newProjectNameField;
    /// <summary>
    /// Input field for new project address.
    /// </summary>
    public TMP_InputField newProjectAddressField;
    /// <summary>
    /// Input field for new project bid date.
    /// </summary>
    public TMP_InputField newProjectBidDateField;
    /// <summary>
    /// Input field for new project area.
    /// </summary>
    public TMP_InputField newProjectAreaField;
    /// <summary>
    /// Reference to panel showing project basic details.
    /// </summary>
    public GameObject basicDetailsPanel;
    /// <summary>
    /// Reference to panel showing building details.
    /// </summary>
    public GameObject buildingDetailsPanel;
    /// <summary>
    /// Reference to loading panel.
    /// </summary>
    public GameObject loadingPanel;

    [Space(10)]
    /// <summary>
    /// The location selector for Country, Province/State and City input and validation.
    /// </summary>
    public UILocationSelection locationSelector;

    [Header("Building Info")]
    [Space(10)]
    /// <summary>
    /// Reference to the text label for the building class error
    /// </summary>
    public TMP_Text buildingClassErrorText;
    /// <summary>
    /// Reference to the text label for the building type error
    /// </summary>
    public TMP_Text buildingTypeErrorText;
    /// <summary>
    /// Reference to building type button prefab.
    /// </summary>
    public GameObject buildingTypePrefab;
    /// <summary>
    /// Reference to list of building types transform.
    /// </summary>
    public Transform buildingTypeListTransform;
    /// <summary>
    /// Reference to the building info scrollbar.
    /// </summary>
    public Scrollbar buildingInfoScrollbar;
    /// <summary>
    /// Holds all building class buttons.
    /// </summary>
    public List<UIBuildingClassButton> buildingClassList;

    [Header("Collaborator Info")]
    /// <summary>
    /// Input field for collaborators
    /// </summary>
    public TMP_InputField collaboratorField;
    /// <summary>
    /// Reference to collaborator buttons.
    /// </summary>
    public GameObject collaboratorEmailButtonPrefab;
    /// <summary>
    /// Reference to permission tab buttons.
    /// </summary>
    public GameObject collaboratorTabPrefab;
    /// <summary>
    /// Holds email buttons.
    /// </summary>
    public Transform collaboratorEmailButtonHolder;
    /// <summary>
    /// Holds permission tabs.
    /// </summary>
    public Transform collaboratorTabHolder;

    /// <summary>
    /// Color of all input fields when empty.
    /// </summary>
    [Header("Colours")]
    //The colours you see on the UI when inputing values
    //Neutral - These objects are not relevant yet (for example your in step 1, so anything in step 2 is neutral).
    public PaletteColor NeutralColor;
    /// <summary>
    /// Color of input fields when entered into properly.
    /// </summary>
    //Selected - A selected button (such as your current building type) or a valid input field.
    public PaletteColor SelectedColor;
    /// <summary>
    /// Color of input fields when entered into incorrectly.
    /// </summary>
    //Invalid - Something wrong with the input still able to be changed
    public PaletteColor InvalidColor;

    /// <summary>
    /// New project data to be created.
    /// </summary>
    private ProjectInfo newProject = new ProjectInfo();
    /// <summary>
    /// Holds building types to be selected from.
    /// </summary>
    private List<UIBuildingTypeButton> buildingTypeList = new List<UIBuildingTypeButton>();
    /// <summary>
    /// Reference to all building classes in remote database.
    /// </summary>
    private List<TaltaTia.Remote.Types.ListItem> allBuildingClasses = new List<TaltaTia.Remote.Types.ListItem>();
    /// <summary>
    /// Reference to all building types in remote database.
    /// </summary>
    private List<TaltaTia.Remote.Types.ListItem> allBuildingTypes = new List<TaltaTia.Remote.Types.ListItem>();
    /// <summary>
    /// Reference to selected building class.
    /// </summary>
    private TaltaTia.Remote.Types.ListItem selectedBuildingClass = new TaltaTia.Remote.Types.ListItem();
    /// <summary>
    /// Reference to selected building type.
    /// </summary>
    private TaltaTia.Remote.Types.ListItem selectedBuildingType = new TaltaTia.Remote.Types.ListItem();
    private int buildingTypeRequest = 0;
    /// <summary>
    /// Holds email input buttons for collaborators.
    /// </summary>
    private List<UINewProjectCollaboratorTab> collaboratorEmailButtons = new List<UINewProjectCollaboratorTab>();
    /// <summary>
    /// Holds collaborator permission tabs.
    /// </summary>
    private List<UINewProjectCollaboratorTab> collaboratorTabs = new List<UINewProjectCollaboratorTab>();
    /// <summary>
    /// Holds collaborator data.
    /// </summary>
    private List<CollaboratorInfo> collaborators = new List<CollaboratorInfo>();
    /// <summary>
    /// Reference to project being edited if project is being edited.
    /// </summary>
    private TaltaTia.Remote.Types.ProjectResult editedProject = new TaltaTia.Remote.Types.ProjectResult();
    /// <summary>
    /// Localized string for required fields error.
    /// </summary>
    LocalizedString requiredError = "Required";
    /// <summary>
    /// Localized string for panel title when editing existing project.
    /// </summary>
    LocalizedString editProject = "Edit Project";
    /// <summary>
    /// Localized string for panel title when creating new project.
    /// </summary>
    LocalizedString createProject = "Create New Project";

    /// <summary>
    /// Called when object is enabled.
    /// </summary>
    async void OnEnable()
    {
        // gets project data and fills in fields when editing  existing project specification
        if (!string.IsNullOrEmpty(specSelectionManager.projectToEdit))
        {
            loadingPanel.SetActive(true);
            panelTitle.text = editProject;
            TaltaTia.Remote.Types.ProjectResponse value = await DORRATEC.UIManager.Instance.remoteDataService.GetProjectResponseAsync(specSelectionManager.projectToEdit);
            // Waits one frame after the remote call so the fields are filled in on the frame after
            // loading, not in the middle of the awaited continuation.
            await new WaitForEndOfFrame();

            // The edit path reads only the first project in the response and assumes at least one
            // is returned.
            editedProject = value.payload.project.project[0];
            newProjectAddressField.text = editedProject.address;
            newProjectAreaField.text = editedProject.area.ToString();
            // Keeps the first 10 characters, the yyyy-MM-dd part of the stored bid date, so the
            // field matches what CheckDateFormat and SetNewProjectBidDate expect; a stored value
            // shorter than 10 characters would throw here.
            newProjectBidDateField.text = editedProject.bidDate.Substring(0, 10);
            newProjectNameField.text = editedProject.name;
            // Must be set before SetDropdownLocations below so the location selector can use the
            // edited project's location.
            locationSelector.editedProjectLocation = editedProject?.location;
        }
        else
        {
            panelTitle.text = createProject;
            loadingPanel.SetActive(false);
        }

        // The location setup order matters: dropdown locations first, then the country list, then
        // all dropdowns closed, for both the create and edit paths.
        locationSelector.SetDropdownLocations();
        locationSelector.GetAllCountries();
        locationSelector.CloseAllDropdowns();
        // Hides the loading panel on both paths, once the edit data has arrived or straight away
        // when creating.
        loadingPanel.SetActive(false);
    }
    /// <summary>
    /// Called when object is disabled.
    /// </summary>
    void OnDisable()
    {
        // Clearing projectToEdit puts the form back in create mode, so the next OnEnable does not
        // reload the previous project.
        specSelectionManager.projectToEdit = "";
        loadingPanel.SetActive(false);
        ClearFields();
        // Puts step one back to expanded and step two to collapsed, the same reset used after a
        // finished create or edit.
        indexControllerStepOne.ResetToExpand(true);
        indexControllerStepTwo.ResetToCollapse(false);
    }

    /// <summary>
    /// Clears all text and colour for fields and selections.
    /// </summary>
    public void ClearFields()
    {
        // clears step one fields
        newProjectNameField.text = "";
        newProjectAddressField.text = "";
        newProjectBidDateField.text = "";
        newProjectAreaField.text = "";
        locationSelector.ClearAllLocations();
        newProject = new ProjectInfo();


        // clears step two fields
        foreach (var classButton in buildingTypeList)
        {
            // Deselects every spawned building type button before ClearBuildingTypes destroys
            // them.
            classButton.OnButtonPressed(false);
        }
        buildingClassErrorText.text = "";
        buildingTypeErrorText.text = "";
        selectedBuildingClass = new TaltaTia.Remote.Types.ListItem();
        selectedBuildingType = new TaltaTia.Remote.Types.ListItem();
        // Destroys the spawned type buttons and clears allBuildingTypes, so an earlier class's
        // types cannot be picked.
        ClearBuildingTypes();
        // Runs across later frames because ClearAllCollaborators awaits frame ends; ClearFields
        // returns before that work is done.
        ClearAllCollaborators();
    }

    /// <summary>
    /// Sets the name for the new project. Can also be called from the UI.
    /// </summary>
    /// <param name="name">New project name.</param>
    public void SetNewProjectName(string name)
    {
        newProject.name = name;
    }

    /// <summary>
    /// Sets the address for the new project.
    /// </summary>
    /// <param name="address">Address for new project.</param>
    public void SetNewProjectAddress(string address)
    {
        newProject.address = address;
    }

    /// <summary>
    /// Checks date picked in datepicker.
    /// </summary>
    /// <param name="text">Date picked.</param>
    public void CheckDateFormat(string text)
    {
        // Appends a dash when 4 characters (year) or 7 characters (year-month) have been typed, so
        // "2024" becomes "2024-" and "2024-05" becomes "2024-05-".
        if (text.Length == 4 || text.Length == 7)
        {
            // Adds no dash when the text already ends in one, so a dash is never doubled.
            if (text.LastIndexOf("-") < text.Length - 1)
            {
                newProjectBidDateField.text = text + "-";
            }
            // Moves the caret to the end so typing continues after the added dash.
            newProjectBidDateField.caretPosition = newProjectBidDateField.text.Length;
        }
        // Caps the field at 10 characters, the length of yyyy-MM-dd, by dropping the last
        // character typed.
        if (text.Length > 10)
        {
            newProjectBidDateField.text = text.Remove(text.Length - 1);
        }
    }

    /// <summary>
    /// Sets the datepicker manager's values to the bid date field text value and enables the datepicker.
    /// </summary>
    public void OnBidDatePressed()
    {
        locationSelector.CloseAllDropdowns();

        if (!string.IsNullOrEmpty(newProjectBidDateField.text) && newProjectBidDateField.text.Length >= 7)
        {
            // Assumes the yyyy-MM-dd layout: year at characters 0 to 3 and month at 5 to 6;
            // shorter text is skipped, and non-numeric text makes int.Parse throw.
            var bdYear = newProjectBidDateField.text.Substring(0, 4);
            datePickerManager.OnYearEdit(bdYear);

            var bdMonth = int.Parse(newProjectBidDateField.text.Substring(5, 2));
            datePickerManager.SetSelectedMonth(bdMonth, true);
        }

        // The datepicker is shown by activating its parent object.
        datePickerManager.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Sets the bid date for the new project from the datepicker.
    /// </summary>
    /// <param name="bidDate">Bid date for new project.</param>
    public void SetNewProjectBidDate(string bidDate)
    {
        // Only a full 10-character date is stored; any other length shows the required-field error
        // and newProject.bidDate keeps its earlier value.
        if (bidDate.Length == 10)
        {
            // Adds the current UTC time of day, so "2024-05-17" is stored as "2024-05-17
            // 14:03:22".
            newProject.bidDate = bidDate + " " + DateTime.UtcNow.ToString("HH:mm:ss");
            newProjectBidDateField.text = bidDate;
        }
        else
        {
            newProjectBidDateField.GetComponent<UINewProjectRequiredField>().ShowError();
            return;
        }
    }

    /// <summary>
    /// Sets the area for the new project.
    /// </summary>
    /// <param name="area">Area for new project.</param>
    public void SetNewProjectArea(string area)
    {
        newProject.area = area;
    }

    /// <summary>
    /// Checks if step one of project names fields are filled in correctly.
    /// </summary>
    public void OnContinueButtonStepOne()
    {
        // Name must hold more than whitespace, bid date must be a full 10-character date, area must
        // be non-empty, and country, state and city must all validate before step two opens.
        if (string.IsNullOrEmpty(newProjectNameField.text) || string.IsNullOrWhiteSpace(newProjectNameField.text)
            || string.IsNullOrEmpty(newProjectBidDateField.text) || newProjectBidDateField.text.Length != 10 || string.IsNullOrEmpty(newProjectAreaField.text) ||
            !locationSelector.ValidateCountrySelection() || !locationSelector.ValidateStateSelection() ||
            !locationSelector.ValidateCitySelection())
        {
            // The error branch closes the location dropdowns but marks only the name, bid date and
            // area fields; the location selector handles its own errors.
            locationSelector.CloseAllDropdowns();

            if (string.IsNullOrEmpty(newProjectNameField.text) || string.IsNullOrWhiteSpace(newProjectNameField.text))
            {
                newProjectNameField.GetComponent<UINewProjectRequiredField>().ShowError();
            }

            if (string.IsNullOrEmpty(newProjectBidDateField.text) || newProjectBidDateField.text.Length != 10)
            {
                newProjectBidDateField.GetComponent<UINewProjectRequiredField>().ShowError();
            }

            if (string.IsNullOrEmpty(newProjectAreaField.text))
            {
                newProjectAreaField.GetComponent<UINewProjectRequiredField>().ShowError();
            }

            // Nothing is copied into newProject until every step one check passes.
            return;
        }

        SetNewProjectName(newProjectNameField.text);
        SetNewProjectAddress(newProjectAddressField.text);
        // The bid date length was checked above, so the full date is stored here.
        SetNewProjectBidDate(newProjectBidDateField.text);
        SetNewProjectArea(newProjectAreaField.text);
        newProject.countryId = locationSelector.selectedCountry.id;
        newProject.countryValue = locationSelector.selectedCountry.value;
        newProject.provinceId = locationSelector.selectedState.id;
        newProject.provinceValue = locationSelector.selectedState.value;
        newProject.cityId = locationSelector.selectedCity.id;
        newProject.cityValue = locationSelector.selectedCity.value;
        // Building classes are loaded each time step one is passed, which also resets every class
        // button to not selected.
        GetAllBuildingClasses();
        indexControllerStepOne.Expand(true);
        indexControllerStepTwo.Collapse(true);
    }

    /// <summary>
    /// Gets all building classes from remote database.
    /// </summary>
    public async void GetAllBuildingClasses()
    {
        var newproj = await DORRATEC.UIManager.Instance.remoteDataService.GetBuildingClassListAsync();
        allBuildingClasses = new List<TaltaTia.Remote.Types.ListItem>(newproj.ToList());
        // sets button values to items in list
        for (int i = 0; i < Mathf.Min(allBuildingClasses.Count, buildingClassList.Count); i++)
        {
            buildingClassList[i].SetData(allBuildingClasses[i].value, allBuildingClasses[i].id, this);
            buildingClassList[i].OnButtonPressed(false);
            Debug.Log(buildingClassList[i].text.text + " set to false");
        }

        if (!string.IsNullOrEmpty(specSelectionManager.projectToEdit))
        {
            // In edit mode the class of the edited project is preselected; if no button has that
            // id, FindIndex gives -1 and the index lookup throws.
            var match = buildingClassList.FindIndex(x => x.id == editedProject.building.buildingClasses[0].id);
            buildingClassList[match].OnButtonPressed(true);
            Debug.Log(buildingClassList[match].text.text + " set to true");
        }
    }

    /// <summary>
    /// Gets all buildings types for a given building class.
    /// </summary>
    /// <param name="buildingClassId">Building class.</param>
    public async void GetAllBuildingTypes(string buildingClassId)
    {
        // Clears the old type buttons before the await so types of the previously picked class are
        // gone while the new list loads.
        ClearBuildingTypes();

        int request = ++buildingTypeRequest;
        var response = await DORRATEC.UIManager.Instance.remoteDataService.GetBuildingTypeListAsync(buildingClassId);
        // Only the most recent request fills the type list.
        if (request != buildingTypeRequest)
            return;

        allBuildingTypes = new List<TaltaTia.Remote.Types.ListItem>(response.ToList());

        // for each building type, spawn a button
        foreach (var item in allBuildingTypes)
        {
            UIBuildingTypeButton classButton = GameObject.Instantiate(buildingTypePrefab, buildingTypeListTransform).GetComponent<UIBuildingTypeButton>();
            classButton.SetData(item.value, item.id, this);
            classButton.OnButtonPressed(false);
            buildingTypeList.Add(classButton);
        }

        // Preselects the edited project's type only when the class now picked is the project's
        // saved class, so picking another class shows no type selected.
        if (buildingTypeList.Count > 0 && !string.IsNullOrEmpty(specSelectionManager.projectToEdit) && editedProject.building.buildingClasses[0].id == selectedBuildingClass.id)
        {
            var match = buildingTypeList.FindIndex(x => x.id == editedProject.building.buildingClasses[0].buildingTypes[0].id);
            buildingTypeList[match].OnButtonPressed(true);
        }
    }

    /// <summary>
    /// Destroys instanced building type buttons and clears building type list.
    /// </summary>
    private void ClearBuildingTypes()
    {
        // Runs from the end so each index stays valid while buttons are destroyed.
        for (int i = buildingTypeList.Count - 1; i > -1; i--)
        {
            Destroy(buildingTypeList[i].gameObject);
        }
        buildingTypeList.Clear();
        allBuildingTypes.Clear();
    }

    /// <summary>
    /// Sets the new project building class for the new project.
    /// </summary>
    /// <param name="id">Id for building class for new project.</param>
    public void SetNewProjectBuildingClass(long id)
    {
        selectedBuildingClass = allBuildingClasses.Find(x => x.id == id);
        // A new class clears the chosen type, so step two needs a type picked again for the new
        // class.
        selectedBuildingType = null;

        // ensures other buttons are not in selected state
        foreach (var classButton in buildingClassList)
        {
            if (classButton.id != id)
            {
                classButton.OnButtonPressed(false);
            }
        }

        // gets building types for given building class
        GetAllBuildingTypes(id.ToString());

        // sets selection to given building class
        newProject.buildingClassId = selectedBuildingClass.id;
        newProject.buildingClassValue = selectedBuildingClass.value;
    }

    /// <summary>
    /// Sets building type for the new project.
    /// </summary>
    /// <param name="id">id for new project building type.</param>
    public void SetNewProjectBuildingType(long id)
    {
        selectedBuildingType = allBuildingTypes.Find(x => x.id == id);

        // ensures other buttons are not in selected state
        foreach (var classButton in buildingTypeList)
        {
            if (classButton.id != id)
            {
                classButton.OnButtonPressed(false);
            }
        }

        // sets selection to given building type
        newProject.buildingTypeId = selectedBuildingType.id;
        newProject.buildingTypeValue = selectedBuildingType.value;
    }

    /// <summary>
    /// Checks if step two of new project valid input is given.
    /// </summary>
    public void OnContinueButtonStepTwo()
    {
        // A class is required; with none chosen, selectedBuildingClass holds an empty item whose
        // value is empty.
        if (string.IsNullOrEmpty(selectedBuildingClass.value))
        {
            buildingClassErrorText.text = requiredError;
            return;
        }
        else if (string.IsNullOrEmpty(selectedBuildingType?.value) && selectedBuildingClass.id != 7)
        {
            buildingTypeErrorText.text = requiredError;
            return;
        }

        if (!string.IsNullOrEmpty(specSelectionManager.projectToEdit))
        {
            // Loads the edited project's collaborators into the list each time step two passes;
            // AddCollaborator skips emails already present, case-insensitively.
            foreach (var collaborator in editedProject.collaborators)
            {
                AddCollaborator(collaborator.email);
            }
        }

        indexControllerStepTwo.Expand(true);
    }

    /// <summary>
    /// Adds collaborator to new project.
    /// </summary>
    /// <param name="email">Collaborator email.</param>
    public async void AddCollaborator(string email)
    {
        // The input field is cleared even when the email is rejected.
        collaboratorField.text = "";

        if (string.IsNullOrEmpty(email) || string.IsNullOrWhiteSpace(email) || collaborators.FindIndex(x => string.Equals(x.email.ToLower(), email.ToLower())) > -1
           || email.IndexOf("@") <= 0 || email.LastIndexOf(".") <= email.IndexOf("@") + 1 || email.LastIndexOf(".") >= email.Length - 1)
        {
            return;
        }

        if (collaborators.Count < 1)
        {
            // The collaborator tab area is shown only once the first collaborator is added.
            collaboratorTabHolder.parent.gameObject.SetActive(true);
        }

        // Every new collaborator starts with the "owner" permission.
        var collaborator = new CollaboratorInfo(email, "owner");
        collaborators.Add(collaborator);

        var emailTab = GameObject.Instantiate(collaboratorTabPrefab, collaboratorTabHolder).GetComponent<UINewProjectCollaboratorTab>();
        // The tab and email button get the collaborator's list index, which stays in line with the
        // collaborators list.
        emailTab.Init(email, collaborators.Count - 1, this);
        collaboratorTabs.Add(emailTab);

        var emailButton = GameObject.Instantiate(collaboratorEmailButtonPrefab, collaboratorEmailButtonHolder).GetComponent<UINewProjectCollaboratorTab>();
        emailButton.Init(email, collaborators.Count - 1, this);
        collaboratorEmailButtons.Add(emailButton);


        // this needs to be done to make the height adjusted and for the world canvas layout rebuild
        collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = true;
        // Each wait spans one frame so the layout rebuilds with the temporary setting before it is
        // switched back.
        await new WaitForEndOfFrame();
        collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = false;

        // doing this again switches the column to 0
        collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.FixedRowCount;
        await new WaitForEndOfFrame();
        collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.Flexible;
    }

    /// <summary>
    /// Changes the permissions of a collaborator.
    /// </summary>
    /// <param name="index">Index of collaborator.</param>
    /// <param name="permission">Permission level of collaborator.(0= owner, otherwise the collaborator is removed)</param>
    public async void ChangeCollaboratorPermission(int index, int permission)
    {
        // owner
        if (permission == 0)
        {
            collaborators[index].specPermission = "owner";
        }
        // remove
        else
        {
            // The tab, email button and collaborator at one index are removed together so the
            // three lists keep the same indexes; the remaining items are renumbered to match.
            Destroy(collaboratorTabs[index].gameObject);
            collaboratorTabs.RemoveAt(index);
            for (int i = 0; i < collaboratorTabs.Count; i++)
            {
                collaboratorTabs[i].UpdateIndex(i);
            }

            // this needs to be done to make the height adjusted and for canvas updating
            collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = true;
            await new WaitForEndOfFrame();
            collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = false;

            Destroy(collaboratorEmailButtons[index].gameObject);
            collaboratorEmailButtons.RemoveAt(index);
            for (int i = 0; i < collaboratorEmailButtons.Count; i++)
            {
                collaboratorEmailButtons[i].UpdateIndex(i);
            }

            // doing this again switches the column to 0
            collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.FixedRowCount;
            await new WaitForEndOfFrame();
            collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.Flexible;

            // The collaborator is removed only after the frame waits, so during them the
            // collaborators list is one longer than the tab lists.
            collaborators.RemoveAt(index);

            if (collaborators.Count < 1)
            {
                collaboratorTabHolder.parent.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Clears all collaborator data.
    /// </summary>
    public async void ClearAllCollaborators()
    {
        // Counts down by the tab list and also indexes the email button list, so both lists must
        // have the same length.
        for (int i = collaboratorTabs.Count - 1; i > -1; i--)
        {
            Destroy(collaboratorEmailButtons[i].gameObject);
            collaboratorEmailButtons.RemoveAt(i);

            Destroy(collaboratorTabs[i].gameObject);
            collaboratorTabs.RemoveAt(i);
        }

        // this needs to be done to make the height adjusted and for world canvas rect layout
        collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = true;
        await new WaitForEndOfFrame();
        collaboratorTabHolder.GetComponent<VerticalLayoutGroup>().childForceExpandHeight = false;

        // doing this again switches the column to 0
        collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.FixedRowCount;
        await new WaitForEndOfFrame();
        collaboratorEmailButtonHolder.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.Flexible;

        collaboratorTabHolder.parent.gameObject.SetActive(false);

        // Cleared only after the frame waits, so AddCollaborator calls made during them still see
        // the old list for duplicate checks.
        collaborators.Clear();
    }

    /// <summary>
    /// Checks if new project can be made and calls methods in specification manager to create new project.
    /// </summary>
    public void OnFinishButton()
    {
        // The collaborator array is copied into newProject on both paths, but the edit path sends
        // editedProject with its own copy built below.
        newProject.collaborators = collaborators.ToArray();
        if (!string.IsNullOrEmpty(specSelectionManager.projectToEdit))
        {
            // apply changes to edited project and resend to specification manager...
            editedProject.name = newProject.name;
            editedProject.location.country.id = newProject.countryId;
            editedProject.location.country.value = newProject.countryValue;
            editedProject.location.province.id = newProject.provinceId;
            editedProject.location.province.value = newProject.provinceValue;
            editedProject.location.city.id = newProject.cityId;
            editedProject.location.city.value = newProject.cityValue;
            editedProject.address = newProject.address;
            editedProject.bidDate = newProject.bidDate;
            // Area text must parse as a whole number; any other text throws here.
            editedProject.area = long.Parse(newProject.area);
            if (editedProject.building == null)
            {
                editedProject.building = new TaltaTia.Remote.Types.BuildingClassContainer();
            }
            // Makes sure there is a first class entry, because only index 0 is written.
            if (editedProject.building.buildingClasses == null || editedProject.building.buildingClasses.Length == 0)
            {
                editedProject.building.buildingClasses = new TaltaTia.Remote.Types.BuildingClassItem[] { new TaltaTia.Remote.Types.BuildingClassItem() };
            }
            editedProject.building.buildingClasses[0].id = newProject.buildingClassId;
            editedProject.building.buildingClasses[0].value = newProject.buildingClassValue;

            List<TaltaTia.Remote.Types.CollaboratorData> newCollabs = new List<TaltaTia.Remote.Types.CollaboratorData>();
            for (int i = 0; i < collaborators.Count; i++)
            {
                var coll = new TaltaTia.Remote.Types.CollaboratorData();
                coll.email = collaborators[i].email;
                coll.specPermission = collaborators[i].specPermission;
                newCollabs.Add(coll);
            }
            editedProject.collaborators = newCollabs.ToArray();
            // building type is not nessecary for building type "other"
            if (newProject.buildingClassId != 7)
            {
                if (editedProject.building.buildingClasses[0].buildingTypes == null || editedProject.building.buildingClasses[0].buildingTypes.Length == 0)
                {
                    editedProject.building.buildingClasses[0].buildingTypes = new TaltaTia.Remote.Types.BuildingTypeItem[] { new TaltaTia.Remote.Types.BuildingTypeItem() };
                }

                editedProject.building.buildingClasses[0].buildingTypes[0].id = newProject.buildingTypeId;
                editedProject.building.buildingClasses[0].buildingTypes[0].value = newProject.buildingTypeValue;
            }

            specSelectionManager.OnEditProjectButton(editedProject);
            indexControllerStepOne.ResetToExpand(true);
            indexControllerStepTwo.ResetToCollapse(false);
            // Closing the parent panel calls OnDisable, which clears the fields and leaves edit
            // mode.
            this.transform.parent.gameObject.SetActive(false);
        }
        else
        {

            specSelectionManager.OnCreateNewProjectButton(newProject);
            // Only a newly created project is recorded in analytics, not an edit.
            AnalyticsManager.instance.recordEvent("New Project Created");
            indexControllerStepOne.ResetToExpand(true);
            indexControllerStepTwo.ResetToCollapse(false);
            this.transform.parent.gameObject.SetActive(false);
        }
    }
}
