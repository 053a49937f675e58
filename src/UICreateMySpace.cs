/*
 * Runs the "create a space" screen: Init loads the floor-plan templates from a JSON file in
 * streaming assets and makes one floor-plan entry per template. The continue button is enabled
 * only when a plan is selected and the name has visible characters. Continue creates a remote spec
 * with that name, fetches its config, writes in the chosen plan's room template and definition,
 * saves it, then stores the spec id and moves the app into 3D room editing. Back clears the name
 * and returns to the login state.
 */
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using static DORRATEC.SpecSceneModel;
using TaltaTia.Remote.Types;

public class UICreateMySpace : MonoBehaviour
{
    [Space(20)]
    public GameObject LoadingPanel;
    public GameObject NoInternetScreen;
    public GameObject NoFloorPlansScreen;
    public Button ContinueBtn;
    [Header("Space Name")]
    [Space(10)]
    public TMP_InputField SpaceName;

    [Header("Floor Plans")]
    [Space(10)]
    public UISpaceFloorPlan FloorPlanPrefab;
    public Transform FloorPlanContentContainer;

    /// <summary>
    /// Tracks the entries made by Init so a later Init can destroy them and SelectFloorPlan can
    /// update every entry's selected state.
    /// </summary>
    private List<UISpaceFloorPlan> floorPlans = new List<UISpaceFloorPlan>();
    private UISpaceFloorPlan selectedFloorPlan;
    
    public async void Init()
    {
        LoadingPanel.SetActive(true);

        ResetFloorPlans();
        // The button stays off until both a floor plan and a name are set again.
        ContinueBtn.interactable = false;

        // The file is read synchronously on the main thread before any entries are built.
        string file = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "SpaceTemplates.json"));
        Debug.Log(file);

        var spaceTemplates = JsonUtility.FromJson<SpecDORRATECConfigTemplateContainer>(file);
        Debug.Log(string.Format("found {0} templates", spaceTemplates.dorratecConfigs.Length));
        Debug.Log(JsonUtility.ToJson(spaceTemplates));

        for (int i = 0; i < spaceTemplates.dorratecConfigs.Length; i++)
        {
            RoomModel roomTemplate = spaceTemplates.dorratecConfigs[i].config.roomTemplate;
            RoomDefinitionJson roomDef = spaceTemplates.dorratecConfigs[i].config.currentRoomDefinition;
            GameObject newFloorPlan = Instantiate(FloorPlanPrefab.gameObject, FloorPlanContentContainer);
            var uiFloorPlan = newFloorPlan.GetComponent<UISpaceFloorPlan>();

            // Waits a tenth of a second before each entry's setup, so with 5 templates the load
            // takes at least half a second.
            await new WaitForSeconds(.1f);

            //Set Floor Plan
            await uiFloorPlan.Init(this, roomDef, roomTemplate);
            // Each entry is only shown after its own Init has finished.
            newFloorPlan.SetActive(true);
            floorPlans.Add(uiFloorPlan);
        }

        LoadingPanel.SetActive(false);
    }

    public void SelectFloorPlan(UISpaceFloorPlan selectedFloorPlan)
    {
        for (int i = 0; i < floorPlans.Count; i++)
        {
            // Exactly the passed plan is marked selected and all others are cleared.
            floorPlans[i].SetSelection(floorPlans[i] == selectedFloorPlan);
        }

        this.selectedFloorPlan = selectedFloorPlan;

        // A name made only of spaces counts as empty, so the button stays off.
        if (!string.IsNullOrEmpty(SpaceName.text) && !string.IsNullOrWhiteSpace(SpaceName.text))
        {
            ContinueBtn.interactable = true;
        }
        else
        {
            ContinueBtn.interactable = false;
        }
    }
    
    public void OnSpaceNameEdit(string spaceName)
    {
        // Mirrors SelectFloorPlan's rule from the other side: the name is checked as typed, the
        // plan from the stored selection.
        if (!string.IsNullOrEmpty(spaceName) && !string.IsNullOrWhiteSpace(spaceName) && selectedFloorPlan != null)
        {
            ContinueBtn.interactable = true;
        }
        else
        {
            ContinueBtn.interactable = false;
        }
    }
    
    public async void OnContinueButtonClicked()
    {
        LoadingPanel.SetActive(true);

        string newSpaceName = SpaceName.text;
        // The field is cleared before the remote calls, so the name typed for this space is kept
        // only in newSpaceName.
        SpaceName.text = "";
        //Create new spec
        SpecResult newSpec = await UIManager.Instance.remoteDataService.CreateNewSpecAsync(newSpaceName);

        //Save configs
        SpecDORRATECConfigResponse dorratecConfigRes = await UIManager.Instance.remoteDataService.GetSpecDORRATECConfigAsync(newSpec.id.ToString());
        dorratecConfigRes.config.roomTemplate = new RoomModel();
        dorratecConfigRes.config.roomTemplate = selectedFloorPlan.roomTemplate;
        dorratecConfigRes.config.currentRoomDefinition = selectedFloorPlan.roomDefinitionJson;
        // The spec id is written into the config so the saved config is tied to the new spec.
        dorratecConfigRes.config.specId = newSpec.id.ToString();
        await UIManager.Instance.remoteDataService.SaveSpecConfigRemotelyAsync(dorratecConfigRes.config);

        //Load newly created room
        DorratecApplication.Instance.specId = newSpec.id.ToString();

        //Go to edit room state
        StateManager.Instance.EnterStateTrigger(DORRATECState.InitializeRoomEdit3D);
        StateManager.Instance.RefreshMissingExitSubs();
    }

    public void OnBackButtonClicked()
    {
        SpaceName.text = "";
        StateManager.Instance.EnterStateTrigger(DORRATECState.Login);
    }

    private void ResetFloorPlans()
    {
        for (int i = 0; i < floorPlans.Count; i++)
        {
            Destroy(floorPlans[i].gameObject);
        }
        floorPlans.Clear();
    }
    
    
}
