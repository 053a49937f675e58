/*
 * Builds one floor-plan entry for the create-space list. Init converts a room definition read from
 * JSON into a RoomDefinition, looking up its material tiles by id. It writes the normalized
 * definition back into its own JSON field and into the template, then renders a thumbnail and
 * shows it with the room name. Clicking the entry hands it to the owning UICreateMySpace, and
 * SetSelection shows or hides the selection marker.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Threading.Tasks;
using System;
using DORRATEC;
using PlanSpace = DORRATEC.SpecSceneModel.RoomModel;

public class UISpaceFloorPlan : MonoBehaviour
{
    public Image Icon;
    public Image IconBG;
    public TextMeshProUGUI label;
    public UITooltipController labelToolTip;
    public GameObject Selection;
    private UICreateMySpace createMySpaceManager;

    [Space(10f)]
    public RoomDefinitionJson roomDefinitionJson;

    private RoomDefinition roomDef;
    public PlanSpace roomTemplate;

    public async Task Init(UICreateMySpace manager, RoomDefinitionJson roomDefJson, PlanSpace roomTemp)
    {
        createMySpaceManager = manager;
        roomDefinitionJson = roomDefJson;
        roomTemplate = roomTemp;

        // create custom room defintion from user custom room definition file
        // use the compile wall setup
        List<WallProperties> allWallProperties = new List<WallProperties>();
        foreach (WallPropertiesJson wallPropertiesJson in roomDefJson.wallProperties)
        {
            // A wall with no division material ids gets one -1 per division color so the two lists
            // line up; three colors give -1, -1, -1. This changes the passed JSON object itself.
            if (wallPropertiesJson.divisionMatIds.Count == 0)
            {
                wallPropertiesJson.divisionMatIds = new List<int>();
                for (int i = 0; i < wallPropertiesJson.divisionColor.Count; i++)
                {
                    wallPropertiesJson.divisionMatIds.Add(-1);
                }
            }
            allWallProperties.Add(new WallProperties(wallPropertiesJson));
        }

        List<RoomDefinition.CustomLight> customLights = new List<RoomDefinition.CustomLight>();
        customLights.Add(new RoomDefinition.CustomLight());
        // A ceiling tile is looked up only for a non-negative id and is null otherwise, while the
        // floor tile is always looked up.
        MaterialTileObject ceilingTile = roomDefJson.ceilingMatId > -1 ? UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(roomDefJson.ceilingMatId) : null;
        MaterialTileObject floorTile = UIManager.Instance.uiTabsMaterialManager.GetMaterialTile(roomDefJson.floorMatId);
        roomDef = new RoomDefinition(roomDefJson.roomName, allWallProperties,
           roomDefJson.roomId, roomDefJson.ceilingMat, ceilingTile,
           roomDefJson.ceilingMatId, floorTile, roomDefJson.floorMatId,
           roomDefJson.wallThickness, roomDefJson.ceilingHeight, roomDefJson.snappingValue, customLights);

        roomDefinitionJson = new RoomDefinitionJson(roomDef);
        // This replaces the first entry of the template's definition list, so that list must
        // already hold at least one entry.
        roomTemplate.roomDefinition[0] = new RoomDefinitionJson(roomDef);

        
        RoomTemplate currentRoomTemplate = RoomManager.Instance.currentRoomTemplate;
        await new WaitForEndOfFrame();
        // The camera's target texture is saved before the thumbnail render and restored afterwards
        // if one was set. This keeps thumbnail generation from leaving the camera pointed at a
        // different texture.
        RenderTexture storedRendering = RoomManager.Instance.thumbnailCamera.targetTexture;
        roomDef = await RoomManager.Instance.GetRoomDefinitionWithThumbnail(roomDef);
        if(storedRendering != null)
            RoomManager.Instance.thumbnailCamera.targetTexture = storedRendering;
        label.text = roomDefJson.roomName;
        labelToolTip.tooltipText = roomDefJson.roomName;

        Icon.sprite = roomDef.icon;
        Icon.color = Color.white;
    }

    public void OnClick()
    {
        createMySpaceManager.SelectFloorPlan(this);
    }

    public void SetSelection(bool show)
    {
        Selection.SetActive(show);
    }

}
