/*
 * Builds and drives a surface-finish picker. At start it creates one clickable tile per material
 * asset, then switches between the paint and tile tabs. It moves a single highlight object onto
 * the tile whose material matches the current surface's assigned material, and scrolls to that
 * tile. Tile clicks come back through SelectMaterialTile or SelectPaintTile, which update the
 * localized product labels and raise static events for any listener. materialTileObjects is filled
 * in the same order as materialTiles, and both the highlight index and the scroll position depend
 * on that order. Throughout, a null assigned material means paint mode and any other value means
 * tile mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;

public class UITabsMaterialManager : MonoBehaviour
{
    [Space(10)]
    [Header("Panel References")]
    public Localize panelTitle;
    public Localize productTile;
    public Localize productInfo;
    public List<UITabMaterialsController> matTabs;

    [Space(10)]
    public PaletteColor TabActive;
    public PaletteColor TabInactive;
    /// <summary>
    /// Resolved through the palette on every read, so a palette change shows up the next time a tab
    /// is recoloured.
    /// </summary>
    public Color tabActive => WhiteLabelConfig.GetColor(TabActive);
    public Color tabInactive => WhiteLabelConfig.GetColor(TabInactive);

    [Space(10)]
    public RoomSurface currentSurface;
    
    [Space(10)]
    [Header("Paint Swatch Data")]
    public UIPaintColourPaletteManager paintColourPaletteManager;
    public Transform paintsContainer;
    public GameObject prefabPaintsTile;
    public List<PaintTileObject> paintTiles;

    [Space(10)]
    [Header("Material Tile Data")]
    public Transform materialsContainer;
    public GameObject prefabMaterialTile;
    public List<MaterialTileObject> materialTiles;
    /// <summary>
    /// Instantiated tiles, appended in materialTiles order by PopulateContainerWithMaterials;
    /// selectedMaterialTileIndex indexes into this list.
    /// </summary>
    public List<GameObject> materialTileObjects = new List<GameObject>();
    /// <summary>
    /// One shared marker that is moved onto the matching tile, rather than a highlight per tile.
    /// </summary>
    public GameObject materialHighlight;
    public Scrollbar materialsContainerScrollbar;
    /// <summary>
    /// Index of the highlighted tile in materialTileObjects, or -1 when no tile matches the
    /// surface's material.
    /// </summary>
    int selectedMaterialTileIndex;

    /// <summary>
    /// Static, so subscribers hear selections made through any instance of this manager.
    /// </summary>
    public static Action<MaterialTileObject> OnMaterialTileSelected;
    public static Action<Color> OnPaintTileSelected;
    
    /// <summary>
    /// Localization terms shown in both product labels when paint or tile mode is entered without a
    /// specific product.
    /// </summary>
    string paintString = "PAINT";
    string tileString = "TILE";

    [Space(10)] public GameObject TrimOptions;

    void Start()
    {
        PopulateContainerWithMaterials();
       
    }
   
    /// <summary>
    /// Opens the tab of the given type. With isFloor true, every other tab is hidden entirely and
    /// the chosen tab's button becomes non-interactable. Otherwise the other tabs stay visible but
    /// are recoloured as inactive and their panels are closed.
    /// </summary>
    public void ActivatePanel(UITabMaterialsController.TabMatType tabMatType, bool isFloor)
    {
        UITabMaterialsController.TabMatInfo activeTab = null;
        foreach(UITabMaterialsController t in matTabs)
        {
            if(t.tabMatInfo.tabMatType == tabMatType)
            {
                t.gameObject.SetActive(true);
                t.tabButton.interactable = !isFloor;
                activeTab = t.tabMatInfo;
                t.tabMatInfo.tabTitle.color = tabActive;
                t.tabMatInfo.bottomBar.SetActive(true);
                t.tabMatInfo.tabPanel.SetActive(true); // enabling this will enable the trim option for now, which technically should not be an option if floor is selected
            }
            else
            {
                if (isFloor)
                {
                    t.gameObject.SetActive(false);
                    t.tabMatInfo.tabPanel.SetActive(false); // this will make the trim not appear when disabled
                }
                else
                {
                    t.gameObject.SetActive(true);
                    t.tabButton.interactable = true;
                    t.tabMatInfo.tabTitle.color = tabInactive;
                    t.tabMatInfo.bottomBar.SetActive(false);
                    t.tabMatInfo.tabPanel.SetActive(false);
                }
            }
        }

        // activeTab stays null when no tab in matTabs has the requested type; the panel title then
        // keeps its previous term.
        if(activeTab != null)
            panelTitle.Term = activeTab.panelTitle;

        // if no material detected, hiighlight the paint
        if (currentSurface.assignedMaterial == null)
        {
            paintColourPaletteManager.HighlightPaintTile();
            productTile.Term = paintString;
            productInfo.Term = paintString;
        }
        // if material is detected, highlight the material
        else
        {
            HighlightMaterialTile();
            productTile.Term = tileString;
            productInfo.Term = tileString;
        }
    }

    /// <summary>
    /// Switches to a known tab without changing which tab buttons are visible or interactable,
    /// unlike the other overload. Only title colour, bottom bar and panel change. Tabs are matched
    /// to tabinfo with the != operator on TabMatInfo.
    /// </summary>
    public void ActivatePanel(UITabMaterialsController.TabMatInfo tabinfo)
    {
        foreach(UITabMaterialsController t in matTabs)
        {
            if (t.tabMatInfo != tabinfo)
            {
                t.tabMatInfo.tabTitle.color = tabInactive;
                t.tabMatInfo.bottomBar.SetActive(false);
                t.tabMatInfo.tabPanel.SetActive(false);
            }
            else
            {
                t.tabMatInfo.tabTitle.color = tabActive;
                t.tabMatInfo.bottomBar.SetActive(true);
                t.tabMatInfo.tabPanel.SetActive(true);
            }
        }

        panelTitle.Term = tabinfo.panelTitle;

        // if no material detected, hiighlight the paint
        if (currentSurface.assignedMaterial == null)
        {
            paintColourPaletteManager.HighlightPaintTile();
            productTile.Term = paintString;
            productInfo.Term = paintString;
        }
        // if material is detected, highlight the material
        else
        {
            HighlightMaterialTile();
            productTile.Term = tileString;
            productInfo.Term = tileString;
        }
    }

    /// <summary>
    /// Refreshes both highlights, because the palette manager owns the paint highlight and this
    /// class owns only the material one.
    /// </summary>
    public void HighlightTile()
    {
        paintColourPaletteManager.HighlightPaintTile();
        HighlightMaterialTile();
    }

    /// <summary>
    /// Hides the marker, then scans tiles in list order and stops at the first one whose selector
    /// holds the surface's assigned material. If currentSurface is null or nothing matches, the
    /// marker stays hidden and the index becomes -1.
    /// </summary>
    async void HighlightMaterialTile()
    {
        // need to wait for end of frame as this can be called from start
        await new WaitForEndOfFrame();
        await new WaitForEndOfFrame();
        materialHighlight.SetActive(false);
        for (int i = 0; i < materialTileObjects.Count; i++)
        {
            if (currentSurface != null && currentSurface.assignedMaterial == materialTileObjects[i].GetComponent<UITileSelector>().materialTileObject)
            {
                materialHighlight.SetActive(true);
                materialHighlight.transform.position = materialTileObjects[i].transform.position;
                selectedMaterialTileIndex = i;
                return;
            }
        }
        selectedMaterialTileIndex = -1;
    }

    /// <summary>
    /// Chooses the Paint tab when the surface has no assigned material and the Tile tab otherwise,
    /// then hands the work to the asynchronous method.
    /// </summary>
    public void ShowHighlightedTile()
    {
        if (currentSurface.assignedMaterial == null)
        {
            ShowHighlightedMaterialTile(UITabMaterialsController.TabMatType.Paint);
            return;
        }

        ShowHighlightedMaterialTile(UITabMaterialsController.TabMatType.Tile);
    }

    // after a frame load, scroll to current highlighted tile
    async void ShowHighlightedMaterialTile(UITabMaterialsController.TabMatType tabMatType)
    {
        await new WaitForEndOfFrame();

        // Recolours and opens the target tab and closes the rest, matching by type as
        // ActivatePanel does, but without changing tab visibility.
        foreach (UITabMaterialsController t in matTabs)
        {
            if (t.tabMatInfo.tabMatType == tabMatType)
            {
                t.tabMatInfo.tabTitle.color = tabActive;
                t.tabMatInfo.bottomBar.SetActive(true);
                t.tabMatInfo.tabPanel.SetActive(true);
            }
            else
            {
                t.tabMatInfo.tabTitle.color = tabInactive;
                t.tabMatInfo.bottomBar.SetActive(false);
                t.tabMatInfo.tabPanel.SetActive(false);
            }
        }

        // Scrolling to a paint tile is left entirely to the palette manager.
        if (tabMatType == UITabMaterialsController.TabMatType.Paint)
        {
            paintColourPaletteManager.ShowHighlightedPaintTile();
            return;
        }
        
        // wait until the highlight pass has set the selected index
        await new WaitForEndOfFrame();
        // The scroll value uses integer division by 3 before the float divide. With index 7 and 13
        // tiles: 7 / 3 = 2 and 12 / 3 = 4, so the value is 1 - 2 / 4.0 = 0.5. Index 0 gives 1, and
        // so does -1, because -1 / 3 is 0 in C#.
        await new WaitForEndOfFrame();

        // need to go from x scrollbar position from end instead 
        materialsContainerScrollbar.value = 1f - selectedMaterialTileIndex / 3 / ((materialTileObjects.Count - 1) / 3 * 1f);
    }

    /// <summary>
    /// Creates one coloured tile per paint asset and wires each back to this manager so a click can
    /// reach SelectPaintTile. Names use the child count after instantiation, so the first tile
    /// added to an empty container ends in 1.
    /// </summary>
    public void PopulateContainerWithPaints()
    {
        foreach (PaintTileObject tileObj in paintTiles)
        {
            GameObject newTileObj = Instantiate(prefabPaintsTile, paintsContainer);
            newTileObj.name = "PAINT_IMG_Tile_" + paintsContainer.childCount;
            newTileObj.GetComponent<UIPaintSelector>().uiTabsMaterialManager = this;
            newTileObj.GetComponent<UIPaintSelector>().paintTileObject = tileObj;
            newTileObj.GetComponent<Image>().color = tileObj.color;
        }
    }

    /// <summary>
    /// Hides the marker and makes every tile visible; the marker returns only on the next highlight
    /// pass.
    /// </summary>
    public void ShowAllMaterialTypes()
    {
        materialHighlight.SetActive(false);
        foreach (GameObject tileObject in materialTileObjects)
        {
            tileObject.SetActive(true);
        }
    }

    /// <summary>
    /// Keeps only tiles whose material type enum, cast to int, equals materialType, so callers pass
    /// the enum's integer value. The marker is hidden as in ShowAllMaterialTypes.
    /// </summary>
    public void FilterOutByMaterialType(int materialType)
    {
        materialHighlight.SetActive(false);
        foreach (GameObject tileObject in materialTileObjects)
        {
            if ((int)tileObject.GetComponent<UITileSelector>().materialTileObject.materialTypes == materialType)
            {
                tileObject.SetActive(true);

            }
            else
            {
                tileObject.SetActive(false);
            }
        }
    
    }

    /// <summary>
    /// Called from Start. Each tile gets its asset, icon and a back reference to this manager, and
    /// is appended to materialTileObjects in asset order, which the index-based highlight and
    /// scroll code rely on. A second call appends another full set of tiles.
    /// </summary>
    public void PopulateContainerWithMaterials()
    {
        foreach (MaterialTileObject tileObj in materialTiles)
        {
            GameObject newTileObj = Instantiate(prefabMaterialTile, materialsContainer);
            newTileObj.name = "MATERIAL_IMG_Tile_" + materialsContainer.childCount;
            UITileSelector selector = newTileObj.GetComponent<UITileSelector>();
            newTileObj.GetComponent<Image>().sprite = tileObj.tileIcon;
            selector.materialTileObject = tileObj;
            selector.materialTileObject.cutoutMaterial = tileObj.cutoutMaterial;
            selector.uiTabsMaterialManager = this;

            materialTileObjects.Add(newTileObj);
        }
        // Highlights the current surface's tile once all tiles exist.
        HighlightMaterialTile();
    }

    /// <summary>
    /// Labels are updated before listeners run, and the highlight is recomputed afterwards, so it
    /// follows whatever assignedMaterial the listeners leave on currentSurface.
    /// </summary>
    public void SelectMaterialTile(MaterialTileObject tileObject)
    {
        DisplayMaterialTileInformation(tileObject);
        OnMaterialTileSelected?.Invoke(tileObject);
        HighlightMaterialTile();
    }

    void DisplayMaterialTileInformation(MaterialTileObject tileObject)
    {
        productTile.Term = tileObject.productTitle;
        productInfo.Term = tileObject.productInfo;
    }

    // on paint selected
    public void SelectPaintTile(PaintTileObject tileObject)
    {
        DisplayPaintTileInformation(tileObject);
        OnPaintTileSelected?.Invoke(tileObject.color);
    }

    /// <summary>
    /// For colours that have no paint asset. The title term becomes the given name, which defaults
    /// to "Paint", and the info term is the paint string.
    /// </summary>
    public void SelectPaintTile(Color colour, string name="Paint")
    {
        DisplayPaintTileInformation(colour, name);
        OnPaintTileSelected?.Invoke(colour);
    }

    void DisplayPaintTileInformation(PaintTileObject tileObject)
    {
        productTile.Term = tileObject.productTitle;
        productInfo.Term = tileObject.productInfo;
    }

    void DisplayPaintTileInformation(Color colour, string name=null)
    {
        productTile.Term = name;
        productInfo.Term = paintString;
    }

    /// <summary>
    /// Linear search by title using case-sensitive string equality; returns the first match, or
    /// null.
    /// </summary>
    public MaterialTileObject GetMaterialTile(string materialTileTitle)
    {
        foreach (MaterialTileObject tileObject in materialTiles)
        {
            if (tileObject.productTitle.Equals(materialTileTitle))
                return tileObject;
        }
        return null;
    }

    /// <summary>
    /// Same search keyed by materialId; duplicate ids resolve to the earliest entry in
    /// materialTiles.
    /// </summary>
    public MaterialTileObject GetMaterialTile(int materialTileId)
    {
        foreach (MaterialTileObject tileObject in materialTiles)
        {
            if (tileObject.materialId == materialTileId)
                return tileObject;
        }
        return null;
    }

    /// <summary>
    /// Searches paintTiles by exact title; returns null when nothing matches.
    /// </summary>
    public PaintTileObject GetPaintTile(string paintTileTitle)
    {
        foreach (PaintTileObject tileObject in paintTiles)
        {
            if (tileObject.productTitle.Equals(paintTileTitle))
                return tileObject;
        }
        return null;
    }
}
