/*
 * Drives the room's smaller panels through TestHost as a user would, then checks the live Unity
 * components those actions reach. Most tests start from a spec opened by App.OpenSpec or from the
 * 2D editor opened by Editing; the login test starts the application at its login form. Each test
 * then presses controls or runs script commands such as "set", "press", "mouse", "key" and "wait".
 * "wait" follows actions whose effects land later, so asserts made before it check only the
 * immediate result. Two private helpers are shared: Decor finds a seeded decor under MeshCreator's
 * room, and Screen projects a transform into screen space so marker positions can be compared
 * exactly.
 */
using System.Linq;
using DORRATEC;
using RoomEditing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The room's smaller panels: the 2D editor's markers and the light editor, the drawing's floating
/// options following it, the palette's hex colour, the shopping cart, the offline products' tabs,
/// and the login form's keys; and the held-item cursor, driven as its caller would.
/// </summary>
public class RoomUiTests
{
    /// <summary>
    /// Single throws unless the seeded room holds exactly one decor of the type, so every test
    /// using it relies on Editing.Seed(decor: true) placing one door and one light.
    /// </summary>
    static WallDecorType Decor(WALL_DECOR_TYPE type) =>
        MeshCreator.instance.roomCreationLocation.GetComponentsInChildren<WallDecorType>().Single(d => d.type == type);

    // Where the target shows on the screen (a marker sits there; its depth is the canvas's).
    static Vector2 Screen(Camera camera, Transform target) => camera.WorldToScreenPoint(target.position);

    [Fact]
    public void LightMarkerOpensTheLightEditorWhoseSaveKeepsAnEditAndCancelRevertsOne()
    {
        Editing.Open2D(Editing.Seed(decor: true));
        var light = Decor(WALL_DECOR_TYPE.Light).GetComponent<CustomLightData>();
        var marker = UIRoomEditor.instance.followLights.Single();
        // The marker's pos must equal the light's projected point exactly, so the marker is
        // expected to keep WorldToScreenPoint's x and y unchanged.
        Assert.Equal(Screen(UIRoomEditor.instance.roomEditorCamera, light.transform), marker.pos);

        TestHost.Press(marker);
        TestHost.Run("press EditLight");
        var editor = TestHost.Find<UILightEditor>();
        Assert.True(editor.gameObject.activeSelf);
        // On opening, the editor shows the seeded light's values: intensity 1000 and temperature
        // 4000.
        Assert.Equal(1000f, editor.lightIntensitySlider.value);
        Assert.Equal(4000f, editor.lightTemperatureSlider.value);

        TestHost.Run("set UILightEditor.lightIntensitySlider 2500", "set UILightEditor.lightTemperatureSlider 2700.6");
        // The slider edits reach the light's data at once, before any save; 2700.6 reads back as
        // 2700, so the fraction is dropped rather than rounded up to 2701.
        Assert.Equal(2500f, light.customLight.lightIntensity);
        Assert.Equal(2700f, light.customLight.lightTemperature);
        Assert.Equal("2700K", editor.lightTemperatureValueText.text);
        // A name shows for 2700 K but its panel hides at 3000 K, so only some temperatures have a
        // name.
        Assert.Equal("Soft White", editor.lightTemperatureNameText.text);
        TestHost.Run("set UILightEditor.lightTemperatureSlider 3000");
        Assert.False(editor.lightTemperatureNamePanel.activeSelf);
        TestHost.Run("press OnSaveButton", "wait");
        Assert.False(editor.gameObject.activeSelf);
        // Save closes the editor and leaves MeshCreator's single light entry holding both edited
        // values.
        Assert.Equal((2500f, 3000f), (MeshCreator.instance.lights.Single().lightIntensity, MeshCreator.instance.lights.Single().lightTemperature));

        // Opened again, an edit cancelled goes back to what was saved.
        TestHost.Press(UIRoomEditor.instance.followLights.Single());
        // Cancel brings both the component and MeshCreator's entry back to the last saved 2500,
        // not the 1000 first seeded and not the 400 just typed.
        TestHost.Run("press EditLight", "set UILightEditor.lightIntensitySlider 400", "press OnCancelButton", "wait");
        Assert.False(editor.gameObject.activeSelf);
        Assert.Equal(2500f, light.customLight.lightIntensity);
        Assert.Equal(2500f, MeshCreator.instance.lights.Single().lightIntensity);
    }

    [Fact]
    public void LightColourTypedInIsSavedWithTheRoom()
    {
        Editing.Open2D(Editing.Seed(decor: true));
        var light = Decor(WALL_DECOR_TYPE.Light).GetComponent<CustomLightData>();
        TestHost.Press(UIRoomEditor.instance.followLights.Single());
        TestHost.Run("press EditLight", "set UILightEditor.lightColorField ff8000");
        // ff8000 is read as red 255, green 128 and blue 0, each divided by 255, giving (1,
        // 128/255, 0).
        Assert.Equal(new Color(1, 128 / 255f, 0), light.customLight.lightColor);
        Assert.Equal(new Color(1, 128 / 255f, 0), TestHost.Find<UILightEditor>().lightColorImage.color);

        TestHost.Run("press OnSaveButton", "wait");
        Assert.False(TestHost.Find<UILightEditor>().gameObject.activeSelf);
        // After save, the typed colour is held in MeshCreator's light entry as well as on the
        // light component.
        Assert.Equal(new Color(1, 128 / 255f, 0), MeshCreator.instance.lights.Single().lightColor);
    }

    [Fact]
    public void DraggingTheLightMarkerMovesTheLightAndDropsItWhereReleased()
    {
        Editing.Open2D(Editing.Seed(decor: true));
        var light = Decor(WALL_DECOR_TYPE.Light);
        // OnDrag is called with no event data, so starting the drag must not read the event; the
        // marker hands the light to WallDecorPlacer, which reports a drag in progress.
        UIRoomEditor.instance.followLights.Single().GetComponent<UIFollowPointLight>().OnDrag(null);
        Assert.True(WallDecorPlacer.Instance.DraggingWallObj);

        // The drop point is a world position projected to the screen; FormattableString.Invariant
        // keeps a dot as the decimal point whatever the machine's culture, so the "mouse" command
        // can parse it.
        var drop = UIRoomEditor.instance.roomEditorCamera.WorldToScreenPoint(new Vector3(0.5f, 2.75f, 0.5f));
        TestHost.Run(System.FormattableString.Invariant($"mouse {drop.x} {drop.y} 0"), "wait");
        Assert.False(WallDecorPlacer.Instance.DraggingWallObj);
        // After the drop, the floating light options point at the same decor, and the room still
        // has one light, so the drag moves the light and does not copy it.
        Assert.Equal(light.gameObject, TestHost.Find<UILightOptionsFloating>().lightEdit.wallDecor);
        Assert.Single(MeshCreator.instance.lights);
    }

    [Fact]
    public void BuildingCodeToggleIsOnlyOfferedForAProjectsSpec()
    {
        App.OpenSpec(TestHost.Unique("Loose spec"));
        var ada = TestHost.Find<UIADAToggleController>();
        TestHost.Run("press NewDrawing", "wait");
        Assert.True(TestHost.WaitFor("DrawingEditor"));
        // A spec outside any project leaves the building code toggle disabled, with a tooltip
        // saying why.
        Assert.False(ada.toggle.interactable);
        Assert.Equal("Spec must be associated to a project to enable Building Code Rules", ada.tooltip.tooltipText);

        var project = Seed.Project(TestHost.Unique("Code Project"), buildingClass: "Commercial");
        // The seeded project's first spec id is read from the API's answer, and Seed.Room saves a
        // room for it before it is opened.
        long spec = (long)project["specs"][0]["id"];
        Seed.Room(spec);
        TestHost.Open(spec.ToString());
        TestHost.Run("press NewDrawing", "wait");
        Assert.True(TestHost.WaitFor("DrawingEditor"));
        Assert.True(TestHost.Find<UIADAToggleController>().toggle.interactable);
    }

    [Fact]
    public void MarkersAndFloatingOptionsSitWhereTheirTargetsShow()
    {
        Editing.Open2D(Editing.Seed(decor: true));
        var camera = UIRoomEditor.instance.roomEditorCamera;
        var door = Decor(WALL_DECOR_TYPE.Door).transform;
        var marker = UIRoomEditor.instance.followDoors.Single();
        // The marker sits on the door's projected point and turns by the negated yaw of the door's
        // parent, wrapped into 0 to 360 by Mathf.Repeat: a wall at 90 degrees gives 270. The last
        // argument compares to 3 decimal places.
        Assert.Equal(Screen(camera, door), (Vector2)marker.rt.position);
        Assert.Equal(Mathf.Repeat(-door.parent.eulerAngles.y, 360), marker.rt.eulerAngles.z, 3);

        // A moved decor: the marker goes to it when told to.
        door.position += new Vector3(0, 0, 0.5f);
        // UpdateTarget is called directly with the moved transform, and the marker must then match
        // the door's new screen point.
        marker.UpdateTarget(door);
        Assert.Equal(Screen(camera, door), (Vector2)marker.rt.position);

        // The drawing's floating options keep to it each frame in the 3D room.
        TestHost.Run("press SetPerspView");
        Assert.True(TestHost.WaitFor("RoomEdit3D"));
        var drawing = Editing.SelectDrawing();
        var options = TestHost.Find<UIDrawingFloatingOptions>().GetComponent<RectTransform>();
        Assert.Equal(Screen(Camera.main, drawing.transform), (Vector2)options.position);
        // Moving the camera's parent and waiting 0.1 seconds lets frames run; the options must
        // then sit on the drawing's new screen point.
        Camera.main.transform.parent.position += new Vector3(0.3f, 0, 0);
        TestHost.Run("wait 0.1");
        Assert.Equal(Screen(Camera.main, drawing.transform), (Vector2)options.position);
    }

    [Fact]
    public void HexValueColoursTheSwatchAndAnEmptyOneGreysIt()
    {
        App.OpenSpec(TestHost.Unique("Paint"));
        var hex = TestHost.Find<UIHexValueColor>();
        // 1F6FB2 gives (31, 111, 178) divided by 255; the swatch, the paint selector's colour and
        // its tile all take it, and the swatch button becomes clickable.
        TestHost.Run("set UIHexValueColor.iField 1F6FB2");
        var colour = new Color(0x1F / 255f, 0x6F / 255f, 0xB2 / 255f);
        Assert.Equal(colour, hex.outputDisplay.color);
        Assert.Equal(colour, hex.paintSelector.paintColour);
        Assert.Equal(colour, hex.paintSelector.paintTileObject.color);
        Assert.True(hex.outputDisplay.GetComponent<Button>().interactable);

        // An empty field greys the swatch to 0.5 and disables its button, but the paint selector
        // keeps the last valid colour.
        TestHost.Run("set UIHexValueColor.iField \"\"");
        Assert.Equal(new Color(.5f, .5f, .5f), hex.outputDisplay.color);
        Assert.False(hex.outputDisplay.GetComponent<Button>().interactable);
        Assert.Equal(colour, hex.paintSelector.paintColour);
    }

    [Fact]
    public void DrawingInTheCartShowsItsProductsAndLeavesWithItsLastOne()
    {
        App.OpenSpec(TestHost.Unique("Cart"));
        var card = TestHost.Find<UISpecDrawingController>();
        TestHost.Press(card, "AddToCart");
        TestHost.Run("wait");
        var cart = TestHost.Find<UIEcommerceManager>();
        var row = cart.cartItemRows.Single();
        Assert.Equal("Sink wall", row.titleText.text);
        Assert.Equal("1", row.quantityField.text);
        // The header's cart count follows the single row added.
        Assert.Equal("1", TestHost.Get("UIManager.shoppingCartCountText"));
        var product = row.productsDetails.Single();
        Assert.StartsWith("Aria Wall-Hung Lavatory", product.productNameText.text);
        Assert.StartsWith("AR-100-W\nNorthshore\n", product.productDetailsText.text);

        // In the cart opened from its button a whole number is taken; a letter typed is not, and
        // the field cleared shows the quantity kept.
        TestHost.Run("press Cart", "wait");
        // Three values are typed in turn: 3 is taken, x is refused, and the empty text then shows
        // the kept quantity, 3, as the assert after Select checks.
        TestHost.Run("set UIEcommerceShoppingCartItem.quantityField 3", "set UIEcommerceShoppingCartItem.quantityField x",
            "set UIEcommerceShoppingCartItem.quantityField \"\"");
        TestHost.Press(row, "Select");
        Assert.Equal((3, "3"), (cart.cartItems.Single().quantity, row.quantityField.text));
        Assert.Same(row, cart.selectedItems.Single());

        // Deleting the row's only product takes the whole drawing out of the cart.
        TestHost.Press(product, "DeleteProduct");
        TestHost.Run("wait");
        Assert.Empty(cart.cartItems);
        Assert.Empty(cart.selectedItems);
        // Unity's overloaded == makes a destroyed row equal null, so this checks that the row
        // object was destroyed.
        Assert.True(row == null);
        Assert.False(card.isOnCart);
    }

    [Fact]
    public void OfflineProductTabsColourTheOneSelected()
    {
        App.OpenSpec(TestHost.Unique("Generic tabs"));
        var tabs = TestHost.Find<UIOfflineProductManager>().typeTabs;
        // A selected tab is marked by a divider that is not clear: at first only COUNTERS has one,
        // and after KITCHEN is pressed only KITCHEN has one, with its title in the manager's
        // tabActive colour.
        Assert.Equal(new[] { GenericType.COUNTERS }, tabs.Where(t => t.divider.color != Color.clear).Select(t => t.type));
        TestHost.Press(tabs.Single(t => t.type == GenericType.KITCHEN), "OnTabSelected");
        Assert.Equal(new[] { GenericType.KITCHEN }, tabs.Where(t => t.divider.color != Color.clear).Select(t => t.type));
        Assert.Equal(UIOfflineProductManager.Instance.tabActive, tabs.Single(t => t.type == GenericType.KITCHEN).title.color);
    }

    [Fact]
    public void TabMovesThroughTheLoginFieldsAndReturnLogsIn()
    {
        TestHost.StartMain();
        var login = TestHost.Find<UILoginManager>();
        // Each Tab moves the selection on: the first selects the username field, the next the
        // password field, and the third wraps back to the username field.
        TestHost.Run("key Tab");
        Assert.Same(login.usernameField.gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
        TestHost.Run("key Tab");
        Assert.Same(login.passwordField.gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
        TestHost.Run("key Tab");
        Assert.Same(login.usernameField.gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);

        // Return submits the typed credentials, and reaching the SpecSelection state shows the
        // login went through.
        TestHost.Run("set UILoginManager.usernameField " + TestHost.User, "set UILoginManager.passwordField " + TestHost.Password, "key Return");
        Assert.True(TestHost.WaitFor("SpecSelection"));
    }

    [Fact]
    public void HeldItemIndicatorFollowsThePointerUntilItDisappears()
    {
        App.OpenSpec(TestHost.Unique("Held"));
        var indicator = WallDecorPlacer.Instance.heldWallIndicator;
        // A 4 by 4 sprite made in code stands in as the held item's art, checked by reference
        // below.
        var art = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(.5f, .5f), 100);
        indicator.IndicatorAppear(art);
        Assert.True(indicator.gameObject.activeSelf);
        Assert.Same(art, indicator.IconImage.sprite);
        // With art given, the default icon is cleared so only the given sprite shows.
        Assert.Equal(Color.clear, indicator.DefaultIconImage.color);

        // While shown, the indicator moves to the mouse position.
        TestHost.Run("mouse 5 7");
        Assert.Equal(new Vector3(5, 7, 0), indicator.transform.position);
        indicator.IndicatorDisappear();
        TestHost.Run("mouse 40 50");
        // After IndicatorDisappear the indicator is inactive and ignores the mouse, staying at (5,
        // 7, 0).
        Assert.False(indicator.gameObject.activeSelf);
        Assert.Equal(new Vector3(5, 7, 0), indicator.transform.position);
    }
}
