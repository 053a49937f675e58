/*
 * Runs a paged selection screen with three list modes (specs, projects, masters) plus per-project
 * tabs and one master tab. It fills a fixed pool of rows, created in Start, from pages fetched
 * through the remote data service. Which toggle is on decides which populate method runs;
 * ClearSearch, StartSearch and OnNavigationButton all dispatch on those toggles, and RefreshPage
 * goes through ClearSearch or StartSearch. Search text, current page, total count and hasNextPage
 * are shared by all modes, and setting either search property resets the page to zero. Edit and
 * delete flows record the chosen id in one of specToEdit, projectToEdit or mastersToEdit, clearing
 * the other two, and the confirm handlers act on whichever one is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using System;
using System.Timers;

using I2.Loc;
using DORRATEC;
using TaltaTia.Remote;
using TaltaTia.Remote.Types;


using SpecResult = TaltaTia.Remote.Types.SpecResult;
using ProjectResult = TaltaTia.Remote.Types.ProjectResult;

using static DORRATEC.Utils;
using static DORRATEC.WhiteLabelConfig;
using Debug = UnityEngine.Debug;

/// <summary>
/// Holds the row pools and all selection, search, paging and edit state for the screen. The rows
/// and tabs it fills get a back-reference to it, through uiSpecSelectionManager or, for master
/// rows, Init.
/// </summary>
public class UISpecSelectionManager : MonoBehaviour
{
    /// <summary>
    /// Receives the chosen spec id in SelectSpec just before the room-edit state is triggered.
    /// </summary>
    public DorratecApplication dorratecApplication;
    /// <summary>
    /// Each project tab created in SelectProject joins this group, so the tab takes part in the
    /// group's one-on-at-a-time switching with its other toggles.
    /// </summary>
    public ToggleGroup optionsToggleGroup;
    [Header("Spec")]
    [Space(20)]
    public Toggle specsToggle;
    public GameObject specListItemPrefab;
    public Transform specListTransform;
    /// <summary>
    /// Pool of maxItemsPerPage spec rows, shared by the plain spec list and the spec list shown
    /// inside a project or master tab. Rows past the current page's result count stay hidden.
    /// </summary>
    private List<UISpecSelection> specList = new List<UISpecSelection>();

    [Header("Project")]
    [Space(20)]
    public Toggle projectsToggle;
    public GameObject projectTabPrefab;
    public Transform projectTabListTransform;
    public GameObject projectListItemPrefab;
    public Transform projectListTransform;
    /// <summary>
    /// Pool of project rows, indexed by result position in PopulateProjectsList.
    /// </summary>
    private List<UIProjectSelection> projectList = new List<UIProjectSelection>();
    /// <summary>
    /// Open project tabs. SelectProject looks a tab up by tabSearchId and reuses it, so a project
    /// id appears at most once through that path.
    /// </summary>
    private List<UIProjectSelectionTab> projectTabList = new List<UIProjectSelectionTab>();
    /// <summary>
    /// Spec ids of the selected project. PopulateSpecsListFromProject reads this list when the
    /// master tab is off, and OnDeleteConfirmButton removes deleted ids from it.
    /// </summary>
    private List<SpecId> projectSpecs = new List<SpecId>();

    [Header("Masters")]
    public Toggle mastersToggle;
    public GameObject mastersListItemPrefab;
    public Transform mastersListTransform;
    /// <summary>
    /// Pool of master rows. Start adds to this list, and the rows get their back-reference and data
    /// through Init.
    /// </summary>
    public List<UIMastersSelection> mastersList;
    public UIMastersSelectionTab mastersTab;
    /// <summary>
    /// Spec ids of the open master. SelectProject sets it to null when an ordinary project is
    /// selected, which makes isMaster false.
    /// </summary>
    public List<SpecId> masterSpecs;
    public bool isMaster => masterSpecs != null;
    
    /// <summary>
    /// noSupport is passed through SetWhiteLabelName before display. deleteConfirm carries a name
    /// placeholder that OnDeleteButton replaces.
    /// </summary>
    LocalizedString noSupport = "DORRATEC does not currently support editting rooms in masters, but we are working on adding this feature!";
    LocalizedString comingSoon = "Coming Soon!";
    LocalizedString untitled = "Untitled";
    LocalizedString lastUpdate = "Last Update:";
    LocalizedString deleteConfirm = "Are you sure you want to delete {name}?";

    [Space(20)]
    public GameObject loadingPanel;

    [Header("Search")]
    [Space(10)]
    public TMP_InputField searchField;
    public GameObject cancelSearchButton;

    private string _nameToSearch;
    /// <summary>
    /// Setting this resets currentPage to 0, so each new or cleared search starts on the first
    /// page. Code that reads the backing field _nameToSearch leaves the page unchanged.
    /// </summary>
    public string nameToSearch { get { return _nameToSearch; } set { currentPage = 0;  _nameToSearch = value; } }
    
    private string _projectIdToSearch;
    /// <summary>
    /// Id of the project or master whose specs the tab view lists. Setting it also resets
    /// currentPage to 0. An empty value makes PopulateSpecsListFromProject return without loading.
    /// </summary>
    public string projectIdToSearch { get { return _projectIdToSearch; } set { currentPage = 0; _projectIdToSearch = value; } }


    [Header("Navigation")]
    [Space(10)]
    public int maxItemsPerPage;
    /// <summary>
    /// totalItems and hasNextPage are overwritten by whichever populate method ran last.
    /// OnNavigationButton and CheckNavigationButtons use them for the current mode.
    /// </summary>
    private int totalItems;
    private bool hasNextPage;
    /// <summary>
    /// currentPage is zero-based: page 0 shows items 1 to maxItemsPerPage.
    /// </summary>
    private int currentPage;
    public TMP_Text navigationCountText;
    [Space(5)]
    public Button nextPageButton;
    [Space(5)]
    public Button previousPageButton;

    [Header("Spec Edit")]
    [Space(10)]
    public GameObject editSpecOptionsPanel;
    [Space(5)]
    public TMP_InputField newSpecNameField;
    public Button newSpecConfirmButton;
    [Space(5)]
    public GameObject editSpecNamePanel;
    public TMP_InputField editSpecNameField;
    public Button editSpecConfirmButton;
    [Space(5)]
    public GameObject deleteSpecConfirmPanel;
    public TMP_Text deleteSpecConfirmText;
    /// <summary>
    /// specToEdit, projectToEdit and mastersToEdit hold at most one non-empty value at a time when
    /// set through the Show*Options methods.
    /// </summary>
    private string specToEdit;

    [Header("Project Edit")]
    [Space(10)]
    public GameObject editProjectOptionsPanel;
    public string projectToEdit;

    [Header("Masters Edit")]
    [Space(10)]
    public GameObject editMastersOptionsPannel;
    public string mastersToEdit;

    [Header("Colors")]
    [Space(10)]
    public PaletteColor NeutralColor;
    public PaletteColor SelectedColor;
    public PaletteColor InvalidColor;
    
    /// <summary>
    /// Each read resolves the palette entry through the white-label configuration again.
    /// </summary>
    public Color neutralColour => DORRATEC.WhiteLabelConfig.GetColor(NeutralColor);
    public Color selectedColour => DORRATEC.WhiteLabelConfig.GetColor(SelectedColor);
    public Color invalidColour => DORRATEC.WhiteLabelConfig.GetColor(InvalidColor);

    /// <summary>
    /// Creates one row of each kind per page slot. This caps each page at maxItemsPerPage rows,
    /// because the populate loops index these pools by result position. Master rows get their
    /// back-reference here; spec and project rows get theirs when filled.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < maxItemsPerPage; i++)
        {
            //spec stuff
            GameObject specItem = Instantiate(specListItemPrefab, specListTransform);
            specList.Add(specItem.GetComponent<UISpecSelection>());

            //project stuff
            GameObject projectItem = Instantiate(projectListItemPrefab, projectListTransform);
            projectList.Add(projectItem.GetComponent<UIProjectSelection>());

            //masters stuff
            GameObject mastersItem = Instantiate(mastersListItemPrefab, mastersListTransform);
            UIMastersSelection mastersSelection = mastersItem.GetComponent<UIMastersSelection>();
            mastersSelection.uiSpecSelectionManager = this;
            mastersList.Add(mastersSelection);
        }

        // Only the spec rows are hidden here; project and master rows stay as instantiated until
        // their own clean method runs.
        CleanSpecList();
    }

    void OnEnable()
    {
        // Subscribing in OnEnable and unsubscribing in OnDisable reloads the page on a language
        // change only while the screen is active. It also keeps a disabled object out of the
        // event's handler list.
        LocalizationManager.OnLanguageChange += RefreshPage;
    }

    void OnDisable()
    {
        LocalizationManager.OnLanguageChange -= RefreshPage;
    }

    /// <summary>
    /// Guests are sent to the explore-navigation state and no list is loaded. Everyone else gets
    /// ClearSearch, which loads the first page of the active mode.
    /// </summary>
    public void Init()
    {
        if (DorratecApplication.IsGuest)
        {
            StateManager.Instance.EnterStateTrigger(DORRATECState.ExploreDorratecNavigation);
            return;
        }

        ClearSearch();
    }
    

    /// <summary>
    /// Opens a spec in room edit. While the master tab is on it shows the coming-soon popup and
    /// stops. A spec with a null or empty name is first renamed to the localized "Untitled". The
    /// masters flag passed to that rename is always false here, because the masters case has
    /// already returned.
    /// </summary>
    public async void SelectSpec(string specId, string specName)
    {
        if (mastersTab.toggle.isOn)
        {
            UIManager.Instance.warningPopUp.gameObject.SetActive(true);
            string msg = noSupport;
            msg = SetWhiteLabelName(msg);
            UIManager.Instance.warningPopUp.Init(comingSoon, msg, "", false);
            return;
        }
        
        if (string.IsNullOrEmpty(specName))
        {
            await UIManager.Instance.remoteDataService.RenameSpecAsync(specId, untitled, mastersTab.toggle.isOn);
        }
        dorratecApplication.specId = specId;
        StateManager.Instance.EnterStateTrigger(DORRATECState.InitializeRoomEdit3D);

        StateManager.Instance.RefreshMissingExitSubs();

    }
    
    /// <summary>
    /// Loads one page of standalone specs, either all of them or those matching _nameToSearch. When
    /// offline it returns before touching the rows, so the previous page stays visible. Row i
    /// receives result i, so a response can fill at most the maxItemsPerPage rows in specList.
    /// </summary>
    public async void PopulateSpecsList()
    {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if(!ConnectivityChecker.Instance.isConnected) { return; }
        CleanSpecList();
        loadingPanel.SetActive(true);
        SpecSearchContainer searchContainer;

        if (string.IsNullOrEmpty(_nameToSearch))
        {
            searchContainer = await UIManager.Instance.remoteDataService.GetAllSpecsAsync(maxItemsPerPage, currentPage);
        }
        else
        {
            searchContainer = await UIManager.Instance.remoteDataService.GetSpecsByNameAsync(maxItemsPerPage, currentPage, _nameToSearch);
        }
        SpecResult[] results = searchContainer.specs;
        totalItems = searchContainer.count;

        hasNextPage = searchContainer.hasNextPage;
        

        loadingPanel.SetActive(false);
        for (int i = 0; i < results.Length; i++)
        {
            var result = results[i];
            var item = specList[i];
            SetSpecSelectionInfo(item, result);
        }
        // Worked example with 10 per page on page 2: 7 results give "21 - 27" (2*10+1 to 2*10+7).
        // No results give "20 - 20", because minimumPage drops to 0.
        int minimumPage = results.Length == 0 ? 0 : 1;
        navigationCountText.text = String.Format("{0} - {1}", currentPage * maxItemsPerPage + minimumPage, currentPage * maxItemsPerPage + results.Length);
        CheckNavigationButtons();
    }

    /// <summary>
    /// Resets the search text, which also resets the page to 0, then reloads the mode whose toggle
    /// is on, checked in the order projects, specs, masters, then tab view. The spec and masters
    /// branches clear projectIdToSearch. The projects and tab branches keep it, and the tab branch
    /// needs it to know whose specs to list.
    /// </summary>
    public void ClearSearch()
    {
        cancelSearchButton.SetActive(false);
        searchField.text = "";
        nameToSearch = "";

        if (projectsToggle.isOn)
        {
            PopulateProjectsList();
            specListTransform.gameObject.SetActive(false);
            mastersListTransform.gameObject.SetActive(false);
            projectListTransform.gameObject.SetActive(true);
        }
        else if(specsToggle.isOn)
        {
            projectIdToSearch = "";
            PopulateSpecsList();
            projectListTransform.gameObject.SetActive(false);
            mastersListTransform.gameObject.SetActive(false);
            specListTransform.gameObject.SetActive(true);
        }
        else if(mastersToggle.isOn)
        {
            projectIdToSearch = "";
            PopulateMastersList();
            projectListTransform.gameObject.SetActive(false);
            specListTransform.gameObject.SetActive(false);
            mastersListTransform.gameObject.SetActive(true);
        }
        else
        {
            // Neither mode toggle is on, so a project tab or the master tab is active;
            // PopulateSpecsListFromProject picks the master or project spec list by
            // mastersTab.toggle.
            PopulateSpecsListFromProject();
            projectListTransform.gameObject.SetActive(false);
            specListTransform.gameObject.SetActive(true);
            mastersListTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike ClearSearch, this leaves projectIdToSearch alone, so a search inside a tab filters
    /// that tab's specs. Setting nameToSearch sends the results back to page 0.
    /// </summary>
    public void StartSearch(string name)
    {
        cancelSearchButton.SetActive(true);
        nameToSearch = name;

        if (specsToggle.isOn)
        {
            PopulateSpecsList();
        }
        else if(projectsToggle.isOn)
        {
            PopulateProjectsList();
        }
        else if(mastersToggle.isOn)
        {
            PopulateMastersList();
        }
        else
        {
            PopulateSpecsListFromProject();
        }
    }

    /// <summary>
    /// Runs on a language change. Both paths go through a property setter that resets currentPage,
    /// so the screen returns to the first page in the new language.
    /// </summary>
    private void RefreshPage()
    {
        if (string.IsNullOrEmpty(nameToSearch))
        {
            ClearSearch();
            return;
        }
        StartSearch(nameToSearch);
    }

    /// <summary>
    /// Previous is enabled from page 1 onward; next follows hasNextPage as set by the last populate
    /// call.
    /// </summary>
    public void CheckNavigationButtons()
    {
        previousPageButton.interactable = (currentPage >= 1);
        nextPageButton.interactable = hasNextPage;
        if(currentPage > 3)
        {
            if ((currentPage + 5)* maxItemsPerPage > totalItems)
            {
                //fetch last page
                Mathf.FloorToInt((float)totalItems / (float)maxItemsPerPage);
            }
        }
    }

    /// <summary>
    /// Turns off both page buttons regardless of the current page or hasNextPage.
    /// </summary>
    public void DisableNavigationButtons()
    {
        previousPageButton.interactable = false;
        nextPageButton.interactable = false;
    }

    /// <summary>
    /// Moves by increment pages and clamps before reloading. Worked example with 25 items and 10
    /// per page: the upper test is 25/10-1 = 1.5, so a request for page 2 or 3 lands on ceil(2.5)-1
    /// = 2, which shows items 21 to 25. Any request below page 1 becomes 0. The field is written
    /// directly, so the search text is kept.
    /// </summary>
    public void OnNavigationButton(int increment)
    {
        currentPage += increment;
        if (currentPage > ((float)totalItems / (float)maxItemsPerPage) - 1)
        {
            currentPage = Mathf.CeilToInt((float)totalItems / (float)maxItemsPerPage) - 1;
        }
        else if(currentPage < 1)
        {
            currentPage = 0;
        }
        
        if (specsToggle.isOn)
        {
            PopulateSpecsList();
        }
        else if(projectsToggle.isOn)
        {
            PopulateProjectsList();
        }
        else if (mastersToggle.isOn)
        {
            PopulateMastersList();
        }
        else
        {
            PopulateSpecsListFromProject();
        }
    }
    

    /// <summary>
    /// Fills and shows one spec row. The modified date is parsed, converted from GMT to local time,
    /// formatted as yyyy/MM/dd HH:mm:ss and appended straight after the localized "Last Update:"
    /// label. With no date, the label appears alone.
    /// </summary>
    private void SetSpecSelectionInfo(UISpecSelection specSelection, SpecResult spec)
    {
        Debug.Log("setting spec info for spec id " + spec.id);
        specSelection.gameObject.SetActive(true);
        specSelection.uiSpecSelectionManager = this;
        specSelection.specId = spec.id.ToString();
        specSelection.specIdText.text = spec.id.ToString();
        specSelection.specName.text = spec.name;

        string dateString = lastUpdate;
        if (!string.IsNullOrEmpty(spec.modifiedDate))
        {
            DateTime adjustedTime = ConvertGMTTimeToLocal(DateTime.Parse(spec.modifiedDate));
            dateString = lastUpdate + adjustedTime.ToString("yyyy/MM/dd HH:mm:ss");
        }
        specSelection.modifiedDate.text = dateString;
    }

    /// <summary>
    /// Only hides the rows; their old text stays until the next fill overwrites it.
    /// </summary>
    private void CleanSpecList()
    {
        foreach (var specItem in specList)
        {
            specItem.gameObject.SetActive(false);
        }
    }

    public void OnNewSpecNameEdit(string newSpecName)
    {
        // IsNullOrWhiteSpace already covers null and empty, so a name of only spaces also keeps
        // the confirm button disabled.
        newSpecConfirmButton.interactable = (!string.IsNullOrEmpty(newSpecName) && !string.IsNullOrWhiteSpace(newSpecName));
    }

    /// <summary>
    /// Guests get the login popup. The name field is read and cleared before any await. While the
    /// master tab is on, the spec is added to the master in projectIdToSearch and that master is
    /// reloaded; the spec is not opened.
    /// </summary>
    public async void OnCreateNewSpecButton()
    {
        if (DorratecApplication.IsGuest)
        {
            UIGuestLogin.Instance.InitPopUp();
            return;
        }
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected) { return; }
        string specName = newSpecNameField.text;
        newSpecNameField.text = "";
        CleanSpecList();
        loadingPanel.SetActive(true);

        if (mastersTab.toggle.isOn)
        {
            await UIManager.Instance.remoteDataService.AddSpecToMasterAsync(specName, projectIdToSearch);
            SelectProject(projectIdToSearch);
            return;
        }
        
        // Outside the masters case, a standalone spec is created. In project-tab view it is also
        // linked to the project and the tab is reloaded. It is then opened in room edit through
        // SelectSpec.
        SpecResult newSpec = await UIManager.Instance.remoteDataService.CreateNewSpecAsync(specName);

        if (!specsToggle.isOn)
        {
            await UIManager.Instance.remoteDataService.LinkSpecToProject(newSpec.id.ToString(), projectIdToSearch);
            SelectProject(projectIdToSearch);
        }
        SelectSpec(newSpec.id.ToString(), newSpec.name);
    }

    /// <summary>
    /// Moves the panel's first child to the clicked row's position so the options appear beside it.
    /// Clearing the other two ids makes the delete and rename handlers take the spec branch.
    /// </summary>
    public void ShowEditSpecOptions(string specId, Transform t)
    {
        editSpecOptionsPanel.transform.GetChild(0).position = t.position;
        editSpecOptionsPanel.SetActive(true);
        specToEdit = specId;
        projectToEdit = "";
        mastersToEdit = "";
    }

    /// <summary>
    /// Same placement as for specs. Only projectToEdit is left set, so OnDeleteButton and
    /// OnEditProjectButton act on this project.
    /// </summary>
    public void ShowEditProjectOptions(string projectId, Transform t)
    {
        editProjectOptionsPanel.transform.GetChild(0).position = t.position;
        editProjectOptionsPanel.SetActive(true);
        projectToEdit = projectId;
        specToEdit = "";
        mastersToEdit = "";
    }

    /// <summary>
    /// Same placement. Only mastersToEdit is left set, which the master delete, edit, duplicate and
    /// copy handlers read.
    /// </summary>
    public void ShowEditMastersOptions(string mastersId, Transform t)
    {
        editMastersOptionsPannel.transform.GetChild(0).position = t.position;
        editMastersOptionsPannel.SetActive(true);
        mastersToEdit = mastersId;
        Debug.Log($"Set masters to Edit to be ID : {mastersId}");

        specToEdit = "";   
        projectToEdit = "";
    }

    /// <summary>
    /// With all three ids cleared, OnDeleteButton shows nothing, and OnEditNameButton and
    /// OnEditNameConfirmButton return early.
    /// </summary>
    public void ShowNoOptions()
    {
        specToEdit = "";
        mastersToEdit = "";
        projectToEdit = "";
    }

    /// <summary>
    /// Opens the shared confirm panel for whichever id is set, checked in the order spec, project,
    /// master; the first non-empty one wins. The displayed name comes from the row in the current
    /// page's pool whose id matches.
    /// </summary>
    public void OnDeleteButton()
    {
        //yes/no confirmation popup
        if (DorratecApplication.IsGuest)
        {
            UIGuestLogin.Instance.InitPopUp();
            return;
        }
        Debug.Log($"Trying to delete Spec: {specToEdit}, project: {projectToEdit}, masters: {mastersToEdit}.");
        if (!string.IsNullOrEmpty(specToEdit))
        {
            editSpecOptionsPanel.SetActive(false);

            deleteSpecConfirmText.text = deleteConfirm;
            deleteSpecConfirmText.text = deleteSpecConfirmText.text.Replace("{[name]}", specList.Find(x => x.specId.Equals(specToEdit)).specName.text);

            deleteSpecConfirmPanel.SetActive(true);
            return;
        }
        if (!string.IsNullOrEmpty(projectToEdit))
        {
            editProjectOptionsPanel.SetActive(false);

            deleteSpecConfirmText.text = deleteConfirm;
            deleteSpecConfirmText.text = deleteSpecConfirmText.text.Replace("{[name]}", projectList.Find(x => x.projectId.Equals(projectToEdit)).projectName.text);

            deleteSpecConfirmPanel.SetActive(true);
            return;
        }
        if(!string.IsNullOrEmpty(mastersToEdit))
        {
            editMastersOptionsPannel.SetActive(false);

            deleteSpecConfirmText.text = deleteConfirm;
            deleteSpecConfirmText.text = deleteSpecConfirmText.text.Replace("{[name]}", mastersList.Find(x => x.mastersId.Equals(mastersToEdit)).mastersTitle.text);

            deleteSpecConfirmPanel.SetActive(true);
            return;
        }
    }

    /// <summary>
    /// Performs the deletion prepared by OnDeleteButton. When no spec is set it deletes a project
    /// or a master. A deleted project's open tab is closed, and the master tab is closed if it
    /// shows the deleted master, before the list is reloaded.
    /// </summary>
    public async void OnDeleteConfirmButton()
    {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected) { return; }
        if (string.IsNullOrEmpty(specToEdit))
        {
            if (!string.IsNullOrEmpty(projectToEdit))
            {
                deleteSpecConfirmPanel.SetActive(false);
                await UIManager.Instance.remoteDataService.DeleteProjectAsync(projectToEdit);
                UIProjectSelectionTab tab = projectTabList.Find(x => (x.tabSearchId == projectToEdit));
                if(tab != null)
                {
                    tab.OnCloseButton();
                }
                projectToEdit = "";
                PopulateProjectsList();
            }
            else if (!string.IsNullOrEmpty(mastersToEdit))
            {
                deleteSpecConfirmPanel.SetActive(false);
                await UIManager.Instance.remoteDataService.DeleteMastersAsync(mastersToEdit);
                if (mastersTab.tabSearchId == mastersToEdit)
                {
                    mastersTab.OnCloseButton();
                }
                mastersToEdit = "";
                PopulateMastersList();
            }

            return;
        }
        deleteSpecConfirmPanel.SetActive(false);
        // Specs inside the master tab go through the masters delete call; every other spec uses
        // the plain one.
        if (mastersTab.toggle.isOn)
        {
            await UIManager.Instance.remoteDataService.DeleteMastersSpecAsync(specToEdit);
        }
        else
        {
            await UIManager.Instance.remoteDataService.DeleteSpecAsync(specToEdit);
        }

        // Spec mode reloads the page from the server. Tab views are built from the local id lists,
        // so the id is removed there first. The RemoveAll lambdas run synchronously before
        // specToEdit is cleared, so they still see the id.
        if (specsToggle.isOn)
        {
            PopulateSpecsList();
        }
        else
        {
            if (mastersTab.toggle.isOn)
            {
                masterSpecs.RemoveAll(x => string.Equals(x.id.ToString(), specToEdit));
            }
            else
            {
                // The project tab was given this same list instance in SelectProject, so the
                // removal also updates the tab's own spec list.
                projectSpecs.RemoveAll(x => string.Equals(x.id.ToString(), specToEdit));
            }
            PopulateSpecsListFromProject();
        }
        specToEdit = "";
    }

    public void OnSpecNameEdit(string specName)
    {
        // Same rule as OnNewSpecNameEdit: there must be at least one non-whitespace character.
        editSpecConfirmButton.interactable = (!string.IsNullOrEmpty(specName) && !string.IsNullOrWhiteSpace(specName));
    }

    /// <summary>
    /// Renaming applies to specs only; with no spec selected it does nothing. The field is
    /// prefilled with the name shown on the matching row.
    /// </summary>
    public void OnEditNameButton()
    {
        if (DorratecApplication.IsGuest)
        {
            UIGuestLogin.Instance.InitPopUp();
            return;
        }
        if (string.IsNullOrEmpty(specToEdit))
        {
            return;
        }
        editSpecOptionsPanel.SetActive(false);

        editSpecNameField.text = specList.Find(x => x.specId.Equals(specToEdit)).specName.text;
        editSpecNamePanel.SetActive(true);
        
    }

    /// <summary>
    /// Sends the rename with the masters flag taken from the master tab, then reloads either the
    /// spec page or the tab's spec list. specToEdit is cleared before the reload.
    /// </summary>
    public async void OnEditNameConfirmButton()
    {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected) { return; }
        if (string.IsNullOrEmpty(specToEdit))
        {
            return;
        }
        editSpecNamePanel.SetActive(false);
        await UIManager.Instance.remoteDataService.RenameSpecAsync(specToEdit, editSpecNameField.text, mastersTab.toggle.isOn);
        specToEdit = "";
        if (specsToggle.isOn)
        {
            PopulateSpecsList();
        }
        else
        {
            PopulateSpecsListFromProject();
        }
    }

    //-----------------project mode stuff----------------------------------------------------------------------
    public async void PopulateProjectsList()
    {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected) { return; }
        CleanProjectList();
        loadingPanel.SetActive(true);
        ProjectSearchContainer searchContainer;

        if (string.IsNullOrEmpty(_nameToSearch))
        {
            searchContainer = await UIManager.Instance.remoteDataService.GetAllProjectsAsync(maxItemsPerPage, currentPage);
        }
        else
        {
            searchContainer = await UIManager.Instance.remoteDataService.GetProjectsByNameAsync(maxItemsPerPage, currentPage, _nameToSearch);
        }
        ProjectResult[] results = searchContainer.projects;
        
        totalItems = searchContainer.count;
        
        hasNextPage = searchContainer.hasNextPage;

        loadingPanel.SetActive(false);
        for (int i = 0; i < results.Length; i++)
        {
            var result = results[i];
            var item = projectList[i];
            SetProjectSelectionInfo(item, result);
        }
        int minimumPage = results.Length == 0 ? 0 : 1;
        navigationCountText.text = String.Format("{0} - {1}", currentPage * maxItemsPerPage + minimumPage, currentPage * maxItemsPerPage + results.Length);
        CheckNavigationButtons();
    }

    /// <summary>
    /// Hides project rows without clearing their contents.
    /// </summary>
    private void CleanProjectList()
    {
        foreach (var specItem in projectList)
        {
            specItem.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills one project row. The non-collaborator icon is shown when collaborators is null or
    /// isCollaborated is false. The details line reads like "3 Specs | city, province, country |
    /// first building class | Last Update:" followed by the local date. The spec ids are copied
    /// into a new list owned by the row.
    /// </summary>
    private void SetProjectSelectionInfo(UIProjectSelection projectSelection, ProjectResult project)
    {
        Debug.Log("setting project info for project id " + project.id);
        projectSelection.gameObject.SetActive(true);
        projectSelection.uiSpecSelectionManager = this;
        projectSelection.projectId = project.id.ToString();
        projectSelection.projectIdText.text = project.id.ToString();
        projectSelection.projectName.text = project.name;

        if (project.collaborators == null || !project.isCollaborated)
        {
            projectSelection.collaboratorImage.sprite = projectSelection.nonCollaboratorSprite;
        }
        else
        {
            projectSelection.collaboratorImage.sprite = projectSelection.collaboratorSprite;
        }

        string modifiedDate = "";
        if (!string.IsNullOrEmpty(project.modifiedDate))
        {
            DateTime adjustedTime = ConvertGMTTimeToLocal(DateTime.Parse(project.modifiedDate));
            modifiedDate = adjustedTime.ToString("yyyy/MM/dd HH:mm:ss");
        }

        string location = $"{project.location.city.value}, {project.location.province.value}, {project.location.country.value}";

        string details = $"{project.specs.Length} Specs | {location} | {project.building.buildingClasses[0].value} | " + lastUpdate + modifiedDate;
        projectSelection.detailsText.text = details;            

        projectSelection.specs = new List<SpecId>(project.specs);
    }

    /// <summary>
    /// Fills a tab. SelectProject passes UIProjectSelectionTab instances here, so that type
    /// converts to UISpecSelectionTab. The specs list is stored by reference, not copied.
    /// </summary>
    private void SetProjectSelectionInfo(UISpecSelectionTab projectSelectionTab, string projectId, string projectName, List<SpecId> specs)
    {
        Debug.Log("setting project tab info for project id " + projectId);

        projectSelectionTab.gameObject.SetActive(true);


        projectSelectionTab.uiSpecSelectionManager = this;
        projectSelectionTab.tabSearchId = projectId;
        projectSelectionTab.tabName.text = projectName;
        projectSelectionTab.specs = specs;
    }

    /// <summary>
    /// Refetches a project or master by id and reopens it with fromTab false, so the tab picks up a
    /// changed spec list, for example after a spec was added. It waits half a second first. The
    /// master tab toggle decides which fetch runs, and for masters the first project in the
    /// response payload is used.
    /// </summary>
    public async void SelectProject(string projectId)
    {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected) { return; }
        Debug.Log("Refreshing project");
        await new WaitForSeconds(0.5f);
        if(mastersTab.toggle.isOn)
        {
            ProjectResponse response = await UIManager.Instance.remoteDataService.GetMastersProjectResponseAsync(projectId);
            ProjectResult specProject = response.payload.project.project[0];
            Debug.Log("Refreshed project");
            Debug.Log($"{specProject.specs.Length} specs in project");
            SelectProject(specProject.id.ToString(), specProject.name, new List<SpecId>(specProject.specs), mastersTab.toggle.isOn);
            return;
        }

        ProjectResult project = await UIManager.Instance.remoteDataService.GetProjectAsync(projectId);
        Debug.Log("Refreshed project");
        Debug.Log($"{project.specs.Length} specs in project");
        SelectProject(project.id.ToString(), project.name, new List<SpecId>(project.specs), mastersTab.toggle.isOn);
    }

    /// <summary>
    /// Makes a project or master the tab view's source. projectIdToSearch is set, which resets the
    /// page. A master stores its specs in masterSpecs. A project stores them in projectSpecs and
    /// nulls masterSpecs, so isMaster turns false. With fromTab true, the tab is already showing
    /// and only the list reloads.
    /// </summary>
    public void SelectProject(string projectId, string projectName, List<SpecId> specs, bool isMaster, bool fromTab = false)
    {
        projectIdToSearch = projectId;
        if (isMaster)
        {
            masterSpecs = specs;
        }
        else
        {
            projectSpecs = specs;
            masterSpecs = null;
        }
        if (!fromTab)
        {
            // A single master tab is reused for every master: it is refilled, shown, switched on
            // and its list loaded.
            if (isMaster)
            {
                mastersTab.uiSpecSelectionManager = this;
                mastersTab.tabSearchId = projectId;
                mastersTab.tabName.text = projectName;
                mastersTab.specs = specs;
                mastersTab.gameObject.SetActive(true);
                mastersTab.GetComponent<Toggle>().isOn = true;
                ClearSearch();
                return;
            }

            // Project tabs are per id. A new tab is created, joined to optionsToggleGroup and
            // switched on. An existing tab is refilled and its list reloaded only when projects
            // mode isn't on, and then it is switched on.
            UIProjectSelectionTab projectTab = projectTabList.Find(x => (x.tabSearchId == projectId));
            if (projectTab == null)
            {
                GameObject tabItem = Instantiate(projectTabPrefab, projectTabListTransform);
                UIProjectSelectionTab projectTabSelection = tabItem.GetComponent<UIProjectSelectionTab>();
                Toggle tabToggle = tabItem.GetComponent<Toggle>();
                SetProjectSelectionInfo(projectTabSelection, projectId, projectName, specs);
                projectTabList.Add(projectTabSelection);
                tabToggle.group = optionsToggleGroup;
                tabToggle.isOn = true;
            }
            else
            {
                //tabRefresh
                if (!projectsToggle.isOn)
                {
                    SetProjectSelectionInfo(projectTab, projectId, projectName, specs);
                    ClearSearch();
                }
                projectTab.GetComponent<Toggle>().isOn = true;
            }
        }
        else
        {
            ClearSearch();
        }
    }
    /// <summary>
    /// Builds the tab's spec list from the local id list, masterSpecs or projectSpecs, fetching
    /// each spec separately. Nothing loads without a project id. With a search, every spec is
    /// fetched, last id first. Names are then filtered case-insensitively by substring, and the
    /// page is sliced locally.
    /// </summary>
    public async void PopulateSpecsListFromProject()
    {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected) { return; }
        if (string.IsNullOrEmpty(_projectIdToSearch))
        {
            return;
        }
        CleanSpecList();
        loadingPanel.SetActive(true);
        List<SpecResult> specs = new List<SpecResult>();
        int projectSpecCount = mastersTab.toggle.isOn ? masterSpecs.Count : projectSpecs.Count;
        int minimumPage = projectSpecCount > 0 ? 1 : 0;
        totalItems = projectSpecCount;
        hasNextPage = projectSpecCount > maxItemsPerPage;

        int specsOnPage;
        
        if (!string.IsNullOrEmpty(_nameToSearch))
        {
            for (int i = projectSpecCount - 1; i > -1; i--)
            {
                SpecResult spec;
                if (mastersTab.toggle.isOn)
                {
                    spec = await UIManager.Instance.remoteDataService.GetMastersSpecAsync(masterSpecs[i].id.ToString());
                }
                else
                {
                    spec = await UIManager.Instance.remoteDataService.GetSpecAsync(projectSpecs[i].id.ToString());
                }
                specs.Add(spec);
            }
            
            Debug.Log("removing specs that don't match " + _nameToSearch);
            specs.RemoveAll(x => !x.name.ToLower().Contains(_nameToSearch.ToLower()));
            totalItems = specs.Count;
            hasNextPage = specs.Count > maxItemsPerPage;


            loadingPanel.SetActive(false);
            // Row count for this page, clamped to between 0 and maxItemsPerPage. Example: 13
            // matches on page 1 with 10 per page gives 3 rows, taken from positions 10 to 12.
            specsOnPage = Mathf.Clamp(totalItems - (maxItemsPerPage * currentPage), 0, maxItemsPerPage);
            Debug.Log($"{specsOnPage} specs in this page");
            for (int i = 0; i < specsOnPage; i++)
            {
                var result = specs[i + (currentPage * maxItemsPerPage)];
                var item = specList[i];
                SetSpecSelectionInfo(item, result);
            }

        }
        else
        {
            // Without a search, only this page's specs are fetched, walking backward from the end
            // of the list. Worked example with 25 ids, 10 per page, on page 1: specsOnPage is 10
            // and specIndex starts at 24, so the ids read are positions 14 down to 5. Page 2 reads
            // 4 down to 0. This matches the reversed order of the search branch.
            specsOnPage = Mathf.Clamp(totalItems - (maxItemsPerPage * currentPage), 0, maxItemsPerPage);
            Debug.Log($"{specsOnPage} specs in this page");

            int specIndex;

            specIndex = projectSpecCount - 1;

            // i only counts the fetches; the list position comes from specIndex minus the page
            // offset.
            for (int i = specsOnPage - 1; i > -1; i--)
            {
                SpecResult spec;
                if (mastersTab.toggle.isOn)
                {
                    spec = await UIManager.Instance.remoteDataService.GetMastersSpecAsync(masterSpecs[specIndex - (currentPage * maxItemsPerPage)].id.ToString());
                }
                else
                {
                    
                    spec = await UIManager.Instance.remoteDataService.GetSpecAsync(projectSpecs[specIndex - (currentPage * maxItemsPerPage)].id.ToString());
                }
                specs.Add(spec);
                specIndex--;
            }
            
            loadingPanel.SetActive(false);
            for (int i = 0; i < specsOnPage; i++)
            {
                var result = specs[i];
                var item = specList[i];
                SetSpecSelectionInfo(item, result);
            }
        }
        // minimumPage was computed from the unfiltered id count, before any name filtering.
        navigationCountText.text = String.Format("{0} - {1}", currentPage * maxItemsPerPage + minimumPage, currentPage * maxItemsPerPage + specsOnPage);

        CheckNavigationButtons();
    }

    /// <summary>
    /// Removes and destroys the tab with this id, then returns to projects mode by switching its
    /// toggle on.
    /// </summary>
    public void OnCloseProjectButton(string projectId)
    {
        UIProjectSelectionTab tab = projectTabList.Find(x => (x.tabSearchId == projectId));
        projectTabList.Remove(tab);
        Destroy(tab.gameObject);

        projectsToggle.isOn = true;
    }

    /// <summary>
    /// Guests get the login popup. Otherwise the new project is opened as an ordinary project tab.
    /// </summary>
    public async void OnCreateNewProjectButton(ProjectInfo projectInfo)
    {
        if (DorratecApplication.IsGuest)
        {
            UIGuestLogin.Instance.InitPopUp();
            return;
        }
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected) { return; }
        var project = await UIManager.Instance.remoteDataService.CreateNewProject(projectInfo);
        SelectProject(project.id.ToString(), project.name, new List<SpecId>(project.specs),false);
    }

    /// <summary>
    /// The edit request targets projectToEdit, as set by ShowEditProjectOptions. The open tab is
    /// matched by the returned project's id and renamed before the list reloads.
    /// </summary>
    public async void OnEditProjectButton(ProjectResult project)
    {
        if (DorratecApplication.IsGuest)
        {
            UIGuestLogin.Instance.InitPopUp();
            return;
        }
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected) { return; }
        await UIManager.Instance.remoteDataService.EditProjectAsync(projectToEdit, project);

        UIProjectSelectionTab tab = projectTabList.Find(x => (x.tabSearchId == project.id.ToString()));
        if(tab != null)
        {
            tab.tabName.text = project.name;
            Debug.Log("set tab name to be " + project.name);
        }

        PopulateProjectsList();
    }
    //----------------------------------------masters stuff

    public async void PopulateMastersList()
    {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected) { return; }
        CleanMastersList();
        loadingPanel.SetActive(true);
        ProjectSearchContainer searchContainer;

        if (string.IsNullOrEmpty(_nameToSearch))
        {
            searchContainer = await UIManager.Instance.remoteDataService.GetAllMastersProjectsAsync(maxItemsPerPage, currentPage);
        }
        else
        {
            searchContainer = await UIManager.Instance.remoteDataService.GetMastersProjectsAsync(maxItemsPerPage, currentPage, _nameToSearch);
        }
        ProjectResult[] results = searchContainer.projects;

        totalItems = searchContainer.count;

        hasNextPage = searchContainer.hasNextPage;

        loadingPanel.SetActive(false);
        for (int i = 0; i < results.Length; i++)
        {
            var result = results[i];
            var item = mastersList[i];
            item.Init(this, result);
        }
        int minimumPage = results.Length == 0 ? 0 : 1;
        navigationCountText.text = String.Format("{0} - {1}", currentPage * maxItemsPerPage + minimumPage, currentPage * maxItemsPerPage + results.Length);
        CheckNavigationButtons();
    }
    /// <summary>
    /// Hides master rows without clearing them.
    /// </summary>
    private void CleanMastersList()
    {
        foreach (var specItem in mastersList)
        {
            specItem.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Switches to masters mode and hides the single master tab; the tab keeps its old data until
    /// the next master is selected.
    /// </summary>
    public void OnCloseMastersButton(string mastersId)
    {
        mastersToggle.isOn = true;
        mastersTab.gameObject.SetActive(false);
    }

    /// <summary>
    /// Creates a master and opens it in the master tab through SelectProject.
    /// </summary>
    public async void OnCreateNewMastersButton(ProjectInfo projectInfo)
    {
        if (DorratecApplication.IsGuest)
        {
            UIGuestLogin.Instance.InitPopUp();
            return;
        }
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected) { return; }
        
        loadingPanel.SetActive(true);
        CleanMastersList();
        ProjectResult project = await UIManager.Instance.remoteDataService.CreateNewMasters(projectInfo);
        SelectProject(project.id.ToString(), project.name, new List<SpecId>(project.specs), true);
        loadingPanel.SetActive(false);
    }

    /// <summary>
    /// Sends the edit for mastersToEdit, reloads the master list, and renames the master tab if it
    /// shows the edited master.
    /// </summary>
    public async void OnEditMastersButton(ProjectResult project)
    {
        if (DorratecApplication.IsGuest)
        {
            UIGuestLogin.Instance.InitPopUp();
            return;
        }
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected) { return; }
        loadingPanel.SetActive(true);
        CleanMastersList();
        await UIManager.Instance.remoteDataService.EditMastersAsync(mastersToEdit, project);
        PopulateMastersList();

        if (mastersTab.tabSearchId == project.id.ToString())
        {
            mastersTab.tabName.text = project.name;
        }
        
        loadingPanel.SetActive(false);
    }

    /// <summary>
    /// Duplicates the master in mastersToEdit and opens the copy in the master tab.
    /// </summary>
    public async void OnDuplicateMastersButton()
    {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected) { return; }
        CleanMastersList();
        loadingPanel.SetActive(true);
        ProjectResult newMasters = await UIManager.Instance.remoteDataService.DuplicateMastersAsync(mastersToEdit);
        SelectProject(newMasters.id.ToString(), newMasters.name, new List<SpecId>(newMasters.specs), true);
        loadingPanel.SetActive(false);
    }

    /// <summary>
    /// Creates a new ordinary project from a master's details, copies the master's contents into
    /// it, and opens the result as a project tab. The master's data comes from the row in
    /// mastersList whose id matches mastersToEdit.
    /// </summary>
    public async void CopyMastersToNewProject()
    {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected) { return; }
        CleanMastersList();
        loadingPanel.SetActive(true);
        ProjectResult masterResult =  mastersList.Find(x => (x.mastersId.Equals(mastersToEdit))).mastersResult;
        ProjectInfo info = new ProjectInfo();

        info.bidDate = masterResult.bidDate;
        info.name = masterResult.name;
        info.area = masterResult.area.ToString();
        // An area of 0 is replaced with "1", as the warning logged below states.
        if(masterResult.area == 0)
        {
            info.area = "1";
            Debug.LogWarning("Area is 0! Not allowed, setting to 1");
        }

        // Collaborators become email and permission pairs; with none, an empty array is sent.
        if(masterResult.collaborators != null && masterResult.collaborators.Length != 0)
        {
            List<CollaboratorInfo> collaboratorInfos = new List<CollaboratorInfo>();
            for (int i = 0; i < masterResult.collaborators.Length; i++)
            {
                CollaboratorInfo collaborator = new CollaboratorInfo(masterResult.collaborators[i].email, masterResult.collaborators[i].specPermission);
                collaboratorInfos.Add(collaborator);
            }
            info.collaborators = collaboratorInfos.ToArray();
        }
        else
        {
            info.collaborators = new CollaboratorInfo[0];
        }

        // Only the first building class and its first building type are carried over; the type id
        // falls back to 0 when that class has no types.
        if(masterResult.building != null && masterResult.building.buildingClasses != null && masterResult.building.buildingClasses.Length != 0)
        {
            info.buildingClassId = masterResult.building.buildingClasses[0].id;
            info.buildingClassValue = masterResult.building.buildingClasses[0].value;

            if (masterResult.building.buildingClasses[0].buildingTypes != null && masterResult.building.buildingClasses[0].buildingTypes.Length != 0)
            {
                info.buildingTypeId = masterResult.building.buildingClasses[0].buildingTypes[0].id;
                info.buildingTypeValue = masterResult.building.buildingClasses[0].buildingTypes[0].value;
            }
            else
            {
                info.buildingTypeId = 0;
            }
        }
        else if (masterResult.building != null)
        {
            // A building with no classes array gets an empty one on the master result itself. The
            // info's building class fields stay at their defaults.
            masterResult.building.buildingClasses = new BuildingClassItem[0];
        }

        info.address = masterResult.address;

        // Country is read unconditionally; province and city are copied only when present.
        info.countryId = masterResult.location.country.id;
        info.countryValue = masterResult.location.country.value;
        if (masterResult.location.province != null)
        {
            info.provinceId = masterResult.location.province.id;
            info.provinceValue = masterResult.location.province.value;
        }
        if(masterResult.location.city != null)
        {
            info.cityId = masterResult.location.city.id;
            info.cityValue = masterResult.location.city.value;
        }
        // Two steps: the empty project is created, then the master is copied into it by id.
        ProjectResult createdProject = await UIManager.Instance.remoteDataService.CreateNewProject(info);
        ProjectResult newProject = await UIManager.Instance.remoteDataService.CopyMasterToProject(mastersToEdit, createdProject.id.ToString());
        SelectProject(newProject.id.ToString(), newProject.name, new List<SpecId>(newProject.specs), false);
        loadingPanel.SetActive(false);
    }

    /// <summary>
    /// Copies the master in mastersToEdit into an existing project. A null result is treated as
    /// failure: it is logged, the hidden master rows are repopulated, and the loading panel is
    /// hidden.
    /// </summary>
    public async void CopyMastersToProject(string projectId)
    {
        ConnectivityChecker.Instance.CheckInternetConnection();
        if (!ConnectivityChecker.Instance.isConnected) { return; }
        CleanMastersList();
        loadingPanel.SetActive(true);
        ProjectResult newProject = await UIManager.Instance.remoteDataService.CopyMasterToProject(mastersToEdit, projectId);
        if(newProject == null)
        {
            Debug.Log($"<color=orange>Something went wrong with copying <color=blue>{mastersToEdit}</color> to <color=blue>{projectId}</color></color>");
            PopulateMastersList();
            loadingPanel.SetActive(false);
            return;
        }

        SelectProject(newProject.id.ToString(), newProject.name, new List<SpecId>(newProject.specs), false);
        loadingPanel.SetActive(false);
    }

    public async void CopyMastersDrawingsToProject()
    {

    }
}
