/*
 * Sets up the right-hand wall options when a room surface is selected. It records the surface with
 * the materials manager, opens the Finish tab and decides which tabs are available. Floors and
 * ceilings get no trim or division tabs and a non-interactive Finish button, while walls get the
 * divisions editor for their parent wall. The surface is then outlined, and either the paint or
 * the tile panel opens depending on whether a material is assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using DORRATEC;

public class UITabWallOptionsManager : UIUnderlineTabManager
{
   

    [Header("Finish")]
    public UITabWallOptionsController FinishTab;
    public UnityEngine.UI.Button FinishTabButton;

    public UITabsMaterialManager MaterialsTabManager;

    [Header("Wall Divisions")]

    public UITabWallOptionsController DivisionsTab;
    public UIWallDivisionEditor WalldivisionManager;
   

    [Header("Trim")]
    public UITabWallOptionsController TrimTab;

    private GameObject selectedWallTopTrim;
    private GameObject selectedWallBottomTrim;

    public void ActivateTab(RoomSurface selectedSurface)
    {
        this.MaterialsTabManager.currentSurface = selectedSurface;

        // Because FinishTab is an underline tab controller, this call goes to the override below
        // rather than to this overload.
        this.ActivateTab(FinishTab);
        UIManager.Instance.ShowRightPanel(true);

        if (selectedSurface.assignedSurface == RoomSurface.surface.floor)
        {
            TrimTab.gameObject.SetActive(false);
            DivisionsTab.gameObject.SetActive(false);
            FinishTabButton.interactable = false;
        }
        else if (selectedSurface.assignedSurface == RoomSurface.surface.ceiling)
        {
            TrimTab.gameObject.SetActive(false);
            DivisionsTab.gameObject.SetActive(false);
            FinishTabButton.interactable = false;
        }
        else
        {
           
            TrimTab.gameObject.SetActive(false);
            DivisionsTab.gameObject.SetActive(true);
            FinishTabButton.interactable = true;
            DivisionsTab.tabContentPanel.SetActive(true);

            // Divisions and trims are read from the parent wall, and the selected surface's
            // sibling index is compared against the division count.
            List<float> wallDivisionSizes = MeshCreator.instance.GetWallDivisions(selectedSurface.transform.parent);
            (bool top, bool bottom) trimInfo = MeshCreator.instance.GetTrims(selectedSurface.transform.parent);

            WalldivisionManager.SetWall(selectedSurface.transform.parent);

            int surfaceIndex = selectedSurface.gameObject.transform.GetSiblingIndex();

            selectedWallTopTrim = null;
            selectedWallBottomTrim = null;
            // A trim is remembered only when the selected division sits at that edge. With three
            // divisions and a top trim, only sibling index 2 selects child 2 as the top trim.
            // Likewise, index 0 selects child 0 as the bottom trim when a bottom trim exists.
            if (trimInfo.top && surfaceIndex == wallDivisionSizes.Count - 1)
            {
                selectedWallTopTrim = selectedSurface.transform.parent.GetChild(wallDivisionSizes.Count - 1).gameObject; 
            }
            if (trimInfo.bottom && surfaceIndex == 0)
            {
                selectedWallBottomTrim = selectedSurface.transform.parent.GetChild(0).gameObject;
            }
            Debug.Log($"Surface selected index:{surfaceIndex}/{wallDivisionSizes.Count} on a wall with {selectedWallTopTrim}/{selectedWallBottomTrim}");
            WalldivisionManager.SetWall(selectedSurface.transform.parent);

        }

        GlowController.Instance.EnableOutline(selectedSurface.gameObject.GetComponent<GlowObjectCmd>(), true);

        // With no assigned material the paint panel opens, and otherwise the tile panel opens; the
        // second argument is true only for floors.
        if (selectedSurface.assignedMaterial == null)
        {
            MaterialsTabManager.ActivatePanel(UITabMaterialsController.TabMatType.Paint, selectedSurface.assignedSurface == RoomSurface.surface.floor);
        }
        else
        {
            MaterialsTabManager.ActivatePanel(UITabMaterialsController.TabMatType.Tile, selectedSurface.assignedSurface == RoomSurface.surface.floor);
        }

        UIManager.Instance.uiTabsMaterialManager.ShowHighlightedTile();
    }

    public override void ActivateTab(UIUnderlineTabController selectedTab)
    {
        Debug.Log("Setting tab " + selectedTab.tabTitle.text);
        base.ActivateTab(selectedTab);

        // After the base switch, the Trim tab also has its content panel shown explicitly.
        if (selectedTab == TrimTab)
        {
            TrimTab.tabContentPanel.SetActive(true);
        }
    }
}
