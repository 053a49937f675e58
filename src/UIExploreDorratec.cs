/*
 * Loads the guest account's demo content and lets the user pick a layout before entering 3D room
 * editing. Init asks the remote data service for projects and, when there are none, for specs.
 * Projects light up matching facility tiles already placed under FacilityContentContainer, while
 * specs go straight into layout tiles. Choosing a facility fetches its specs one by one and fills
 * the layout list, choosing a layout enables Continue, and Continue stores the spec id in
 * DorratecApplication before changing state. facilities, layouts and selectedLayout are the shared
 * state, reset by ClearFacilities and ClearLayouts.
 */
using I2.Loc;
using Newtonsoft.Json;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using TaltaTia.Remote.Types;

public class UIExploreDorratec : MonoBehaviour
{
    [Space(20)]
    public GameObject LoadingPanel;
    public TextMeshProUGUI LoadingReporter;
    public GameObject NoInternetScreen;
    public GameObject NoDemoSpecsScreen;
    public Button ContinueBtn;

    [Header("Facility Type")]
    [Space(10)]
    public GameObject FacilityGO;
    public Transform FacilityContentContainer;
    public List<UIFacilityType> facilities = new List<UIFacilityType>();
    private List<UIFacilityType> additionalFacilities = new List<UIFacilityType>();

    [Header("Layout Type")]
    [Space(10)]
    public GameObject LayoutLoadingPannel;
    public GameObject SelectFacilityPannel;
    public GameObject LayoutPrefab;
    private UILayoutType selectedLayout;
    private List<UILayoutType> layouts = new List<UILayoutType>();
    [Space(10)]
    public Transform LayoutContentContainer;
    public TextMeshProUGUI ChooseLayoutText;

    private LocalizedString ChooseLayoutOfFacilityDialogue = "Please choose the layout type of your {0} building";
    private LocalizedString ChooseLayoutDialogue = "Please choose a layout type";
    /// <summary>
    /// Page size for both the project and the spec query; only the first page, at offset 0, is
    /// requested here.
    /// </summary>
    private int maxItemsPerPage = 20;

    /// <summary>
    /// Runs as async void, so callers cannot await it and the panels are switched from inside. A
    /// null project response is retried once before the no-internet screen is shown. An empty
    /// project list falls back to specs: a null reply shows the no-internet screen and an empty one
    /// shows the no-demo screen, both disabling Continue. Otherwise the facility panel is hidden
    /// and the layouts are filled under the generic prompt.
    /// </summary>
    public async void Init()
    {
        LoadingPanel.SetActive(true);
        if (DorratecApplication.Instance.EnableDetailedDebugLogs){
            Debug.Log("<color=green>Loading Demo Rooms</color>", this.gameObject);
        }

        NoInternetScreen.SetActive(false);
        NoDemoSpecsScreen.SetActive(false);
        if (DorratecApplication.Instance.EnableDetailedDebugLogs) {
            Debug.Log("<color=#82b384>Checking for guest rooms</color>");
        }
        ProjectSearchContainer projIds = await UIManager.Instance.remoteDataService.GetAllProjectsAsync(maxItemsPerPage, 0);
        // The tile list is rebuilt from the container's children on every call; only active tiles
        // are collected, as GetComponentsInChildren skips inactive ones by default.
        facilities = new List<UIFacilityType>(FacilityContentContainer.GetComponentsInChildren<UIFacilityType>());

        if (projIds == null || projIds.projects == null)
        {
            //retry a second time in case the first call failed
            projIds = await UIManager.Instance.remoteDataService.GetAllProjectsAsync(maxItemsPerPage, 0);
            if (projIds == null || projIds.projects == null)
            {
                NoInternetScreen.SetActive(true);
                LoadingPanel.SetActive(false);
                return;
            }
        }

        if (projIds.projects.Length == 0)
        {
            if (DorratecApplication.Instance.EnableDetailedDebugLogs) {
                Debug.LogWarning("No projects set up on the guest account. Checking for specs...");
            }
            SpecSearchContainer specIds = await UIManager.Instance.remoteDataService.GetAllSpecsAsync(maxItemsPerPage, 0);
            if (specIds == null || specIds.specs == null)
            {
                NoInternetScreen.SetActive(true);
                LoadingPanel.SetActive(false);
                ContinueBtn.interactable = false;
                return;
            }
            if (specIds.specs.Length == 0)
            {
                NoDemoSpecsScreen.SetActive(true);
                LoadingPanel.SetActive(false);
                ContinueBtn.interactable = false;
                return;
            }
            FacilityGO.SetActive(false);
            PopulateLayouts(specIds.specs, ChooseLayoutDialogue);
            LoadingPanel.SetActive(false);
        }
        else
        {
            if (DorratecApplication.Instance.EnableDetailedDebugLogs)
            {
                Debug.Log(string.Format("<color=#82b384>Facilities found, populating {0} projects</color>\nFull response: {1}", 
                    projIds.projects.Length, 
                    JsonConvert.SerializeObject(projIds)));
            }
            PopulateFacilities(projIds.projects);
            LoadingPanel.SetActive(false);
        }
        if (DorratecApplication.Instance.EnableDetailedDebugLogs) {
            Debug.Log("<color=green>Finished Loading Demo Rooms</color>");
        }
    }

    /// <summary>
    /// Each project is matched to every tile whose projectType equals the project's first building
    /// class, compared after lowercasing both; e.g. "Office" matches a tile typed "office". A match
    /// enables the tile's button and hands it the project, and if two projects share a type the
    /// tile keeps the later one. A project with no match is only logged, and tiles with no project
    /// stay disabled from ClearFacilities.
    /// </summary>
    private void PopulateFacilities(ProjectResult[] projects)
    {
        FacilityGO.SetActive(true);
        ClearFacilities();
        for (int i = 0; i < projects.Length; i++)
        {

            bool populated = false;

            for (int j = 0; j < facilities.Count; j++)
            {
                if (projects[i].building.buildingClasses[0].value.ToLower() == facilities[j].projectType.ToLower())
                {
                    if (DorratecApplication.Instance.EnableDetailedDebugLogs) {
                        Debug.Log(string.Format("<color=#82b384>Populating facility {0}/{1} with specs:</color>\n{2}", 
                            i+1, projects.Length, 
                            JsonConvert.SerializeObject(projects[i].specs)));
                    }
                    facilities[j].FacilityButton.interactable = true;
                    facilities[j].Init(projects[i], this, false);
                    populated = true;
                }
            }
            if (!populated)
            {
                Debug.Log("Project without a facility tpe was found: " + projects[i].building.buildingClasses[0].value);
            }
        }
    }
    /// <summary>
    /// Also clears the layouts, disables and deselects every tile, and destroys the entries listed
    /// in additionalFacilities after taking them out of facilities.
    /// </summary>
    private void ClearFacilities()
    {
        ClearLayouts();
        for (int i = 0; i < facilities.Count; i++)
        {
            facilities[i].FacilityButton.interactable = false;
            facilities[i].SetSelection(false);
        }
        for (int i = 0; i < additionalFacilities.Count; i++)
        {
            facilities.Remove(additionalFacilities[i]);
            Destroy(additionalFacilities[i].gameObject);
        }
        additionalFacilities.Clear();
    }

    /// <summary>
    /// Continue is disabled and the loading panel shown while each spec of the project is fetched
    /// in turn, each awaited before the next. The layout list is then built with a prompt naming
    /// the project's first building class.
    /// </summary>
    public async void OnFacilitySelected(UIFacilityType selectedFacility, ProjectResult project)
    {
        ContinueBtn.interactable = false;
        LayoutLoadingPannel.SetActive(true);
        for (int i = 0; i < facilities.Count; i++)
        {
            facilities[i].SetSelection(facilities[i] == selectedFacility);
        }
        List<SpecResult> specs = new List<SpecResult>();
        for (int i = 0; i < project.specs.Length; i++)
        {
            var specData = await UIManager.Instance.remoteDataService.GetSpecAsync(project.specs[i].id.ToString());
            specs.Add(specData);
        }
        PopulateLayouts(specs.ToArray(), string.Format(ChooseLayoutOfFacilityDialogue, project.building.buildingClasses[0].value) );
        LayoutLoadingPannel.SetActive(false);
    }

    /// <summary>
    /// Replaces the layout tiles with one per spec, each given this manager so its click can call
    /// SelectLayout; Continue stays disabled until a new pick.
    /// </summary>
    private void PopulateLayouts(SpecResult[] specs, string label)
    {
        ClearLayouts();
        ContinueBtn.interactable = false;
        ChooseLayoutText.text = label;

        for (int i = 0; i < specs.Length; i++)
        {
            var layout = Instantiate(LayoutPrefab, LayoutContentContainer);
            layout.SetActive(true);
            var comp = layout.GetComponent<UILayoutType>();
            comp.Init(specs[i], this);
            layouts.Add(comp);
        }
    }

    private void ClearLayouts()
    {
        for (int i = 0; i < layouts.Count; i++)
        {
            Destroy(layouts[i].gameObject);
        }
        layouts.Clear();
        ChooseLayoutText.text = "";
    }
    /// <summary>
    /// Clicking the selected layout again deselects it, clears selectedLayout and disables
    /// Continue; clicking another one moves the highlight to it and enables Continue.
    /// </summary>
    public void SelectLayout(UILayoutType selectLayout)
    {
        if (selectedLayout != null)
        {
            if (selectLayout == selectedLayout)
            {
                selectedLayout.SetSelection(false);
                ContinueBtn.interactable = false;
                selectedLayout = null;
                return;
            }
            selectedLayout.SetSelection(false);
        }
        selectedLayout = selectLayout;
        selectedLayout.SetSelection(true);
        ContinueBtn.interactable = true;
    }

    public void OnContinueButtonClicked()
    {
        // Relies on a layout being selected, which SelectLayout ties to Continue being
        // interactable.
        DorratecApplication.Instance.specId = selectedLayout.Spec.id.ToString();

        StateManager.Instance.EnterStateTrigger(DORRATECState.InitializeRoomEdit3D);
        //refresh missing exit subs function to populate missing exit projectID when moving from exploring to editing
        StateManager.Instance.RefreshMissingExitSubs();
        AnalyticsManager.instance.startTimer = true;
        // Passing the current selection back to SelectLayout deselects it, leaving selectedLayout
        // null and Continue disabled for the next visit.
        SelectLayout(selectedLayout);
    }

    /// <summary>
    /// Destroys the layout tiles and resets the facility tiles before returning to the login state.
    /// </summary>
    public void OnBackButtonClicked()
    {
        ClearLayouts();
        ClearFacilities();
        StateManager.Instance.EnterStateTrigger(DORRATECState.Login);
    }
}
