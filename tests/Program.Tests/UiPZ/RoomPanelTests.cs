/*
 * Each test opens a spec, clicks a wall the camera can see, and then drives the room's side panels
 * with TestHost commands, reading the panels' fields and the surface's assigned colour or
 * material. The panels follow the room's selected object, so ClickWall must run before any panel
 * check, and it fails early if the click did not select a wall. Expected palette colours are read
 * from the same streaming-assets JSON the palette uses. The division test changes the metric
 * setting and restores it in a finally block, so later tests start in metres.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using DORRATEC;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The room's side panels: a clicked surface's options, the paint palette and the material tiles
/// that finish it, a wall's division rows, the 2D and 3D view buttons, and the floor plan tiles of
/// the spaces a new room can start from.
/// </summary>
public class UiPZRoomPanelTests
{
    /// <summary>
    /// The manager is looked up on every access, so it is always the one in the scene the current
    /// test started.
    /// </summary>
    static UITabsMaterialManager Tabs => TestHost.Find<UITabsMaterialManager>();

    /// <summary>
    /// Invariant culture keeps a decimal point in the mouse command whatever the machine's locale:
    /// 512.5 is written as "512.5", not "512,5".
    /// </summary>
    static string N(float v) => v.ToString(CultureInfo.InvariantCulture);

    // A click on the middle of a wall the camera shows: the wall the room selects.
    static RoomSurface ClickWall()
    {
        // Picks the first surface tagged Wall that reports itself visible, then aims the click at
        // the screen point of its renderer's bounds centre.
        var wall = Object.FindObjectsOfType<RoomSurface>().First(s => s.CompareTag("Wall") && s.IsVisible());
        var point = Camera.main.WorldToScreenPoint(wall.GetComponent<Renderer>().bounds.center);
        TestHost.Run($"mouse {N(point.x)} {N(point.y)} 0", "wait");
        var selected = TestHost.Find<RoomManager>().selectedObject.GetComponent<RoomSurface>();
        // Guards that the click selected a wall and not some other surface.
        Assert.Equal(RoomSurface.surface.wall, selected.assignedSurface);
        return selected;
    }

    // A palette file's colours, as the palette reads them.
    static (Color Colour, string Name)[] Palette(string family) =>
        JsonUtility.FromJson<UIPaintColourPaletteManager.PaintColourPaletteResult>("{\"list\":" + File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "ColourPalette_DB_" + family + ".json")) + "}")
            .list.Select(p => { ColorUtility.TryParseHtmlString(p.ColourValue, out Color c); return (c, p.ColourName); }).ToArray();

    [Fact]
    public void ClickedWallOpensItsFinishAndDivisionsAndTheFloorOnlyItsTile()
    {
        Pz.OpenNewSpec("Surfaces");
        var wall = ClickWall();
        var options = TestHost.Find<UITabWallOptionsManager>();
        Assert.Same(wall, Tabs.currentSurface);
        Assert.True(options.DivisionsTab.gameObject.activeSelf);
        Assert.False(options.TrimTab.gameObject.activeSelf);
        Assert.True(options.FinishTabButton.interactable);
        // The bottom bar marks the active tab, so only Finish is underlined after the click.
        Assert.Equal(new[] { true, false, false }, new[] { options.FinishTab, options.DivisionsTab, options.TrimTab }.Select(t => t.bottomBar.enabled));
        // Unpainted by a tile: the paint panel is open.
        Assert.Equal(new[] { false, true }, Tabs.matTabs.Select(t => t.tabMatInfo.tabPanel.activeSelf));
        Assert.Equal(("PAINT", "PAINT"), (Tabs.panelTitle.Term, Tabs.productTile.Term));
        // Its divisions tab, clicked, is underlined and its panel brought in front.
        TestHost.Run("press DivisionsTab");
        Assert.Equal(new[] { false, true, false }, new[] { options.FinishTab, options.DivisionsTab, options.TrimTab }.Select(t => t.bottomBar.enabled));
        var panel = options.DivisionsTab.tabContentPanel.transform;
        // The last sibling is drawn last, so the divisions panel sits in front of the others.
        Assert.Equal(panel.parent.childCount - 1, panel.GetSiblingIndex());

        // The floor (as the room's click on it reports): its tile tab alone, locked, its tile marked.
        var floor = Object.FindObjectsOfType<RoomSurface>().Single(s => s.assignedSurface == RoomSurface.surface.floor && s.GetComponent<Renderer>() != null);
        // ClickEvent is called with the floor object directly, with no mouse raycast involved.
        EventManager.ClickEvent(0, floor.gameObject, false);
        TestHost.Run("wait");
        Assert.False(options.DivisionsTab.gameObject.activeSelf);
        Assert.False(options.FinishTabButton.interactable);
        Assert.Equal(new[] { true, false }, Tabs.matTabs.Select(t => t.gameObject.activeSelf));
        Assert.False(Tabs.matTabs[0].tabButton.interactable);
        Assert.Equal(("TILE", "TILE"), (Tabs.panelTitle.Term, Tabs.productTile.Term));
        Assert.True(Tabs.materialHighlight.activeSelf);
        // The highlight is moved onto the first tile, the one the floor uses.
        Assert.Equal(Tabs.materialTileObjects[0].transform.position, Tabs.materialHighlight.transform.position);
    }

    [Fact]
    public void PaletteTabShowsItsColoursAndAPickPaintsTheSelectedWall()
    {
        Pz.OpenNewSpec("Palette");
        var wall = ClickWall();
        var palette = TestHost.Find<UIPaintColourPaletteManager>();
        var red = Palette("Red");
        // The palette keeps 72 tiles: 9 columns of 8.
        Assert.Equal(72, palette.paintTiles.Count);
        // The third tab's swatch shows the red file's colour at index 36, the same colour used for
        // the gradient's middle below.
        Assert.Equal(red[36].Colour, palette.tabsColours[2].color);

        TestHost.Run("press RedTab");
        // The red tab is index 2 and is the only one left non-interactable.
        Assert.Equal(new[] { true, true, false, true, true, true }, palette.tabs.Select(t => t.interactable));
        Assert.Equal(red.Select(c => c.Colour), palette.paintTiles.Select(t => t.paintColour));
        // The gradient's stops come from indices 4, 36 and 68, 32 apart.
        Assert.Equal((red[4].Colour, red[36].Colour, red[68].Colour),
            (palette.gradientBar.material.GetColor("_ColourLeft"), palette.gradientBar.material.GetColor("_ColourMid"), palette.gradientBar.material.GetColor("_ColourRight")));

        TestHost.Run("press " + palette.paintTiles[10].name, "wait");
        Assert.Equal(red[10].Colour, wall.assignedColor);
        // Painting clears any tile material, and the colour goes to the renderer's _BaseColor.
        Assert.Null(wall.assignedMaterial);
        Assert.Equal(red[10].Colour, wall.GetComponent<Renderer>().material.GetColor("_BaseColor"));
        Assert.Equal((red[10].Name, "PAINT"), (Tabs.productTile.Term, Tabs.productInfo.Term));
        Assert.Equal(palette.paintTiles[10].transform.position, palette.tileHighlight.transform.position);

        // Shown again from another tab, the wall's colour is found on its own tab and scrolled to:
        // row 1 of 9 across, column 2 of 8 down.
        TestHost.Run("press WhiteTab", "call UIPaintColourPaletteManager.ShowHighlightedPaintTile", "wait");
        Assert.False(palette.tabs[2].interactable);
        Assert.True(palette.tileHighlight.activeSelf);
        Assert.Equal(1f / 8, palette.horizontalScrollbar.value, 4);
        Assert.Equal(1 - 2f / 7, palette.verticalScrollbar.value, 4);

        // The hex swatch takes no press until a colour is typed; then it paints the wall.
        TestHost.Run("press Swatch", "wait");
        Assert.Equal(red[10].Colour, wall.assignedColor);
        TestHost.Run("set UIHexValueColor.iField 3366CC", "press Swatch", "wait");
        // Each byte pair of "3366CC" is divided by 255 to get its colour channel.
        Assert.Equal(new Color(0x33 / 255f, 0x66 / 255f, 0xCC / 255f), wall.assignedColor);
    }

    [Fact]
    public void TileTabPickTilesTheSelectedWallAndTheTypeFilterHidesOtherTiles()
    {
        Pz.OpenNewSpec("Tiles");
        var wall = ClickWall();
        // This spec offers two tiles, in this order.
        Assert.Equal(new[] { "Floor Tiles", "Wall Tiles" }, Tabs.materialTileObjects.Select(t => t.GetComponent<UITileSelector>().materialTileObject.productTitle));

        // The chosen tab's title in the theme's primary colour, the other's not.
        TestHost.Press(Tabs.matTabs[0], "TabClicked");
        Assert.Equal(new[] { true, false }, Tabs.matTabs.Select(t => t.tabMatInfo.tabPanel.activeSelf));
        Assert.True(ColorUtility.TryParseHtmlString("#1F6FB2", out var primaryMain));   // the account's app config
        Assert.Equal(primaryMain, Tabs.matTabs[0].tabMatInfo.tabTitle.color);
        Assert.NotEqual(primaryMain, Tabs.matTabs[1].tabMatInfo.tabTitle.color);
        var wallTile = Tabs.materialTileObjects[1].GetComponent<UITileSelector>();
        TestHost.Run("press " + wallTile.name, "wait");
        Assert.Same(wallTile.materialTileObject, wall.assignedMaterial);
        // A wall takes the tile's cut-out variant, its openings cut out of it.
        Assert.StartsWith("Wall Tiles Cutout", wall.GetComponent<Renderer>().material.name);
        Assert.Equal("Wall Tiles", Tabs.productTile.Term);
        Assert.Equal(wallTile.transform.position, Tabs.materialHighlight.transform.position);

        // The Tiles filter leaves only the first tile showing, and the highlight hides because the
        // wall's tile is no longer shown.
        TestHost.Run("press Tiles");
        Assert.Equal(new[] { true, false }, Tabs.materialTileObjects.Select(t => t.activeSelf));
        Assert.False(Tabs.materialHighlight.activeSelf);
        TestHost.Run("press ShowAllMaterialTypes");
        Assert.All(Tabs.materialTileObjects, t => Assert.True(t.activeSelf));
        // GetMaterialTile finds a tile by index or by title, and returns null for a title that is
        // not listed.
        Assert.Same(wallTile.materialTileObject, Tabs.GetMaterialTile(1));
        Assert.Null(Tabs.GetMaterialTile("Ceiling Tiles"));
    }

    [Fact]
    public void DivisionRowsTurnMetresOrFeetIntoTheirShareOfTheCeilingHeight()
    {
        // The finally block restores metric units even when an assertion fails.
        try
        {
            Pz.OpenNewSpec("Divisions");
            ClickWall();
            var editor = TestHost.Find<UIWallDivisionEditor>();
            // The new division starts at a slider position of 0.4.
            TestHost.Run("set UIWallDivisionEditor.AddSliderIcon 0.4", "press AddDivision", "wait");
            var row = Object.FindObjectsOfType<UIWallDivision>().Single(r => r != editor.trimTopSlider && r != editor.trimBottomSlider);
            // 0.4 of the 2.75 m ceiling.
            Assert.Equal(("1.1", "3", "7"), (row.metersInput.text, row.feetInput.text, row.inchesInput.text));
            Assert.False(row.imperialInputPannel.activeSelf);

            // Each row's fields hand their text over as their editing ends.
            TestHost.Run("set UIWallDivision.metersInput 1.375");
            Assert.Equal(0.5f, row.slider.value, 4);

            // The top trim counts down from the ceiling.
            TestHost.Run("press OnTopTrimToggled");
            // Toggled on, the top trim starts at 0.95. A value of 0.55 m measured down from the
            // ceiling gives 1 − 0.55/2.75 = 0.8.
            Assert.Equal(0.95f, editor.trimTopSlider.slider.value, 4);
            TestHost.Run("set UIWallDivisionEditor.trimTopSlider.metersInput 0.55");
            Assert.Equal(0.8f, editor.trimTopSlider.slider.value, 4);

            // Imperial units chosen in the settings: the rows take feet and inches.
            TestHost.Run("set UISettingsManager.metricToggle false");
            Assert.True(row.imperialInputPannel.activeSelf);
            // 4 ft 6 in = 1.2192 + 0.1524 = 1.3716 m, and 1.3716 / 2.75 ≈ 0.499.
            TestHost.Run("set UIWallDivisionEditor.wallDivisionSliders.0.feetInput 4", "set UIWallDivisionEditor.wallDivisionSliders.0.inchesInput 6");
            Assert.Equal((4 * 0.3048f + 6 * 0.0254f) / 2.75f, row.slider.value, 4);
        }
        finally
        {
            // The toggle, the saved preference and the static flag are all reset, so the next test
            // reads metric from each of them.
            TestHost.Run("set UISettingsManager.metricToggle true");
            PlayerPrefs.DeleteKey("METRIC_ON");
            UISettingsManager.isMetric = true;
        }
    }

    [Fact]
    public void ViewButtonsSwitchToTheRoomEditorAndBackAndMarkTheActiveView()
    {
        Pz.OpenNewSpec("Views");
        var views = TestHost.Find<UIViews>();
        TestHost.Run("press SetPerspView", "wait");
        // Run returns the call's printed result, so "True\n" means the 3D editor is the current
        // state.
        Assert.Equal("True\n", TestHost.Run("call StateManager.isCurrentState RoomEdit3D"));

        TestHost.Run("press ToggleViews");
        Assert.True(TestHost.WaitFor("RoomEdit2D"), "no RoomEdit2D state");
        // The active view's background carries a colour while the inactive one turns clear.
        Assert.Equal(Color.clear, views.perspViewBG.color);
        Assert.NotEqual(Color.clear, views.orthoViewBG.color);
        TestHost.Run("press SetOrthoView", "wait");
        Assert.Equal("True\n", TestHost.Run("call StateManager.isCurrentState RoomEdit2D"));

        TestHost.Run("press ToggleViews");
        Assert.True(TestHost.WaitFor("RoomEdit3D"), "no RoomEdit3D state");
        Assert.Equal(Color.clear, views.orthoViewBG.color);
        Assert.NotEqual(Color.clear, views.perspViewBG.color);
    }

    [Fact]
    public void FloorPlanTileShowsItsRoomsThumbnailAndHoldsTheRoomAsBuilt()
    {
        TestHost.StartMain();
        TestHost.LogIn();
        TestHost.Run("press MySpace");
        Assert.True(TestHost.WaitFor("CreateMySpace"), "no CreateMySpace state");
        TestHost.Run("wait");

        var plan = TestHost.Find<UICreateMySpace>().FloorPlanContentContainer.GetComponentsInChildren<UISpaceFloorPlan>().Single();
        Assert.Equal(("Rectangular Room", "Rectangular Room"), (plan.label.text, plan.labelToolTip.tooltipText));
        // Floor plan thumbnails are rendered at 512 × 512.
        Assert.Equal((512, 512), (plan.Icon.sprite.texture.width, plan.Icon.sprite.texture.height));
        Assert.Equal(Color.white, plan.Icon.color);
        // The template as the room builds it: its four walls, and the default light it gains.
        Assert.Equal(4, plan.roomTemplate.roomDefinition[0].wallProperties.Length);
        Assert.Single(plan.roomTemplate.roomDefinition[0].lights);
        // No target texture is left on the thumbnail camera once the thumbnail has been made.
        Assert.Null(TestHost.Find<RoomManager>().thumbnailCamera.targetTexture);

        TestHost.Press(plan);
        Assert.True(plan.Selection.activeSelf);
    }

    [Fact]
    public void CartRowsListTheDrawingsProductsAndADeleteTakesOneOut()
    {
        // The spec gets one drawing holding two products, identified by the numbers 41001 and
        // 41051.
        long id = Pz.NewSpec("Pz Cart");
        TestHost.NewDrawing(id.ToString(), "Vanity wall", 41001, 41051);
        TestHost.StartMain();
        TestHost.LogIn();
        TestHost.OpenSpec(id.ToString());
        TestHost.Run("press AddToCart", "wait", "press Cart", "wait");

        var rows = Object.FindObjectsOfType<UIProductDetailCartItem>();
        // Each row's details text is the product code, then the maker, then the price label, one
        // per line.
        Assert.Equal(new[] { ("41001", "Aria Wall-Hung Lavatory, Northshore", "AR-100-W\nNorthshore\nPrice with options:"), ("41051", "Steady Grab Bar 36 in, Aerolite", "SG-600-36\nAerolite\nPrice with options:") },
            rows.Select(r => (r.productId, r.productNameText.text, r.productDetailsText.text)));
        // Every product image is as wide as IMAGE_ICON_SIZE.
        Assert.All(rows, r => Assert.Equal(DORRATEC.NetworkService.RequestQueries.IMAGE_ICON_SIZE, r.productImage.sprite.texture.width));

        // Deleting the first row removes product 41001 and leaves the drawing's count at 1.
        TestHost.Press(rows[0], "DeleteProduct");
        TestHost.Run("wait");
        Assert.Equal(new[] { "41051" }, Object.FindObjectsOfType<UIProductDetailCartItem>().Select(r => r.productId));
        var row = Object.FindObjectOfType<UIEcommerceShoppingCartItem>();
        Assert.Equal(1, row.productCount);

        // The row's toggle hides its products; its delete button takes the drawing out of the cart.
        TestHost.Press(row, "ShowProducts");
        Assert.Equal((false, true), (row.productDetailsList.parent.gameObject.activeSelf, row.productDetailsUnderline.activeSelf));
        // The row's delete removes the whole drawing, leaving the cart with no items.
        TestHost.Press(row, "OnDeleteButton");
        TestHost.Run("wait");
        Assert.Empty(TestHost.Find<UIEcommerceManager>().cartItems);
    }

    [Fact]
    public void AddDrawingButtonWaitsUntilTheNewDrawingsEditorCloses()
    {
        Pz.OpenNewSpec("Add drawing");
        var add = TestHost.Find<UISpecDrawingAdd>();

        // The add button is disabled as soon as the new drawing is asked for, and it stays
        // disabled while the editor holds a drawing with id "0".
        TestHost.Run("press NewDrawing");
        Assert.False(add.AddDrawingButton.interactable);
        Assert.True(TestHost.WaitFor("DrawingEditor"), "no DrawingEditor state");
        Assert.Equal("0", DrawingEditorManager.Instance.CurrentDrawing.drawing.id);
        Assert.False(add.AddDrawingButton.interactable);

        // Leaving the editor without saving returns to the 3D room and enables the add button
        // again.
        TestHost.Run("press ExitDrawingEditorWithoutSaving");
        Assert.True(TestHost.WaitFor("RoomEdit3D"), "no RoomEdit3D state");
        Assert.True(add.AddDrawingButton.interactable);
    }
}
