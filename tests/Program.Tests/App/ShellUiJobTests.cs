/*
 * Opens the main scene through TestHost and checks the shell around the room. It covers the
 * loading screen and its hints, EventManager's hover, click, double-click and drag events, the tab
 * bars' colours and panel order, and the white-label config read at start. LookAtTheSinkWall sets
 * the camera to a fixed pose so that At can turn world points into the screen coordinates the
 * "mouse" console command takes. Html parses hex colours for comparison with UI graphics. The
 * white-label test edits the server's app record before StartMain and puts it back in a finally
 * block, so later tests start with the default palette.
 */
using System;
using System.Linq;
using DORRATEC;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The application shell's screens and services beside the room: the loading screen, the scene's
/// mouse input, the tab bars and the white-label theme that colours them, the legacy hover.
/// </summary>
public class ShellUiJobTests
{
    [Fact]
    public void TheLoadingScreenSpinsWithItsHintWhileASpecLoadsThenGivesWayToTheRoom()
    {
        var spec = MainSceneTests.Seed.Spec(TestHost.Unique("Loading Room"), withPlacedDrawing: true);
        TestHost.StartMain();
        TestHost.LogIn();
        Assert.True(TestHost.WaitFor("SpecSelection"));
        var loading = UIManager.Instance.loadingScreenController;
        // throbberTransform is non-public, so reflection reads it to compare its rotation across
        // frames.
        var throbber = (RectTransform)typeof(LoadingScreenController).GetField("throbberTransform", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(loading);

        TestHost.PressSpecCard(spec.Id);
        // The loading screen can appear some frames after the card press, so up to 60 frames are
        // stepped until it is active.
        for (int i = 0; i < 60 && !loading.gameObject.activeSelf; i++) EngineHost.Frame();
        Assert.True(loading.gameObject.activeSelf, "no loading screen");
        Assert.False(UIManager.Instance.mainUIInterface.activeSelf);
        // While loading, the main UI is hidden and EventManager is disabled, so pointer input does
        // not reach the room.
        Assert.False(TestHost.Find<EventManager>().enabled);
        var angle = throbber.localEulerAngles;
        EngineHost.Frame();
        // A single frame changes the throbber's Euler angles, which shows it turns every frame
        // rather than on a timer.
        Assert.NotEqual(angle, throbber.localEulerAngles);
        // Single() requires exactly one TMP_Text under the loading screen, the hint, which starts
        // at "Loading...".
        Assert.Equal("Loading...", loading.GetComponentsInChildren<TMP_Text>(true).Single().text);

        Assert.True(TestHost.WaitFor("RoomEdit3D"));
        Assert.False(loading.gameObject.activeSelf);
        Assert.True(UIManager.Instance.mainUIInterface.activeSelf);
        Assert.True(TestHost.Find<EventManager>().enabled);
    }

    [Fact]
    public void TheLoadingScreensHintsFollowOneAnotherEveryTwoSeconds()
    {
        TestHost.StartMain();
        var hint = UIManager.Instance.loadingScreenController.GetComponentsInChildren<TMP_Text>(true).Single();

        // Enabling the loading screen directly, with no spec load, leaves the hint timing as the
        // only thing changing the text.
        TestHost.Run("call UIManager.EnableLoadingScreen true");
        var shown = new System.Collections.Generic.List<string> { hint.text };
        // Readings are taken at 0, 4.5, 6.5 and 8.5 seconds, and each must show the next text in
        // the expected list.
        foreach (var seconds in new[] { "4.5", "2", "2" })
        {
            TestHost.Run("wait " + seconds);
            shown.Add(hint.text);
        }
        Assert.Equal(new[] { "Loading...", "Tip: Open the 2D view to change the room's walls, doors and windows",
            "Tip: Search the catalogue by product number, series name or category", "Tip: Your screenshots are kept in the spec's gallery" }, shown);
    }

    // The room opened with the camera turned to the sink wall from inside, as the user orbits in;
    // the screen point of a world point, for the console's mouse command.
    static EventManager LookAtTheSinkWall()
    {
        Shell.Open(MainSceneTests.Seed.Spec(TestHost.Unique("Pointer Room"), withPlacedDrawing: true));
        var camera = Camera.main.transform;
        // The rig stands at (0, 1.2, -0.5) facing +z. The camera sits at the rig's origin pitched
        // 20 degrees, which in Unity tilts it down toward the floor and the wall at z = 1.5.
        camera.parent.SetPositionAndRotation(new Vector3(0, 1.2f, -0.5f), Quaternion.identity);
        camera.localPosition = Vector3.zero;
        camera.localRotation = Quaternion.Euler(20, 0, 0);
        return TestHost.Find<EventManager>();
    }

    static string At(Vector3 world)
    {
        // WorldToScreenPoint gives pixels from the bottom-left corner; the z depth is dropped.
        var p = Camera.main.WorldToScreenPoint(world);
        // Invariant formatting keeps '.' as the decimal separator, so the console reads the
        // coordinates the same way under any culture.
        return FormattableString.Invariant($"{p.x} {p.y}");
    }

    [Fact]
    public void ThePointerOverTheRoomNamesTheDrawingOrSurfaceUnderIt()
    {
        var events = LookAtTheSinkWall();
        var drawing = SpecSceneManager.Instance.drawingsInScene[0];

        // Aiming at the centre of the main product's collider shows that hover reports the
        // drawing's root object, not the collider's own object.
        TestHost.Run("mouse " + At(drawing.mainProduct.GetComponentInChildren<Collider>().bounds.center));
        Assert.Same(drawing.gameObject, events.hoveredObject);
        TestHost.Run("mouse " + At(new Vector3(1.5f, 1.8f, 1.5f)));
        // The point (1.5, 1.8, 1.5) lies on the wall plane z = 1.5, and the hit wall's collider is
        // centred at x 0, height 1.375 on that plane.
        Assert.Equal(("Wall", new Vector3(0, 1.375f, 1.5f)), (events.hoveredObject.tag, events.hoveredObject.GetComponent<Collider>().bounds.center));
        TestHost.Run("mouse " + At(new Vector3(-1, 0, 0.5f)));
        Assert.Equal("Floor", events.hoveredObject.tag);
    }

    [Fact]
    public void ClicksDragsAndDoubleClicksAreToldApartAndTheBusStopsOutsideTheRoomView()
    {
        var events = LookAtTheSinkWall();
        var heard = new System.Collections.Generic.List<string>();
        // These handlers record only the button and ignore the coordinates; moves are logged as
        // well but filtered out of each check.
        EventManager.ClickEvent += (button, _, _) => heard.Add("click " + button);
        EventManager.DoubleClickEvent += (button, _, _) => heard.Add("double " + button);
        EventManager.DraggingEvent += (button, _, _, _, _) => heard.Add("drag " + button);
        EventManager.MouseMoveEvent += (_, _, _) => heard.Add("move");
        string floor = At(new Vector3(-1, 0, 0.5f)), wall = At(new Vector3(1.5f, 1.8f, 1.5f));
        // Each click is a mouse command with a button, followed by a 0.1 s wait so the next click
        // lands inside the double-click window.
        void Click(string at, int button) => TestHost.Run("mouse " + at + " " + button, "wait 0.1");

        // Released where pressed: a click; twice within the window with one button: a double click
        // (heard before the second click's other listeners); another button's click is no double.
        heard.Clear();
        Click(floor, 0);
        Click(floor, 0);
        Click(floor, 1);
        // Trace: the first click gives "click 0". The second click, same button, gives "double 0"
        // before its own "click 0". Button 1 gives a plain "click 1" and no double.
        Assert.Equal(new[] { "click 0", "double 0", "click 0", "click 1" }, heard.Where(h => h != "move"));

        // Moved with the button down: drags and no click.
        heard.Clear();
        TestHost.Run("mouse " + floor);
        // The button is held through InputSimulation so the two moves between floor and wall
        // happen while it is down.
        InputSimulation.MouseButton(0, true);
        TestHost.Run("mouse " + floor, "mouse " + wall);
        InputSimulation.MouseButton(0, false);
        TestHost.Run("mouse " + wall, "wait 0.5");
        // The 0.5 s wait would let a late click arrive. Distinct folds the repeated drag events
        // into one, so any click would show as a second entry.
        Assert.Equal(new[] { "drag 0" }, heard.Where(h => h != "move").Distinct());

        // The first-person view keeps the pointer's events to itself; the room editor raycasts nothing.
        TestHost.Run("press OnVRModeButtonPressed", "wait 1");
        heard.Clear();
        TestHost.Run("mouse " + floor);
        Assert.Empty(heard);
        // Escape leaves the first-person view, and the ortho view then takes the app into
        // RoomEdit2D.
        TestHost.Run("key Escape", "wait 1", "press SetOrthoView", "wait 1");
        Assert.True(TestHost.WaitFor("RoomEdit2D"));
        var hovered = events.hoveredObject;
        heard.Clear();
        TestHost.Run("mouse " + wall, "mouse " + floor + " 0");
        Assert.Empty(heard);
        // hoveredObject keeping its old value shows that no raycast ran while the 2D editor was
        // active.
        Assert.Same(hovered, events.hoveredObject);
    }

    /// <summary>
    /// A string that fails to parse yields default(Color) instead of throwing.
    /// </summary>
    static Color Html(string hex) => ColorUtility.TryParseHtmlString(hex, out var colour) ? colour : default;

    [Fact]
    public void EachTabBarRaisesTheChosenPanelAndPaintsItsTab()
    {
        var spec = MainSceneTests.Seed.Spec(TestHost.Unique("Tab Room"), withPlacedDrawing: true);
        Shell.Open(spec);
        Color primary = Html("#1F6FB2"), disabled = Html("#9E9E9E");
        // In Unity UI the last sibling draws on top, so a raised panel is the one at index
        // childCount - 1.
        bool Raised(Transform panel) => panel.GetSiblingIndex() == panel.parent.childCount - 1;

        // At the palette's arrival each bar showed its first tab.
        var left = TestHost.Find<UITabsManager>();
        // The bars are checked through different graphics: the left bar's tab and icon images, the
        // room bar's title colour, and the settings bar's bar object.
        Assert.Equal(new[] { primary, disabled, disabled, disabled }, left.tabs.Select(t => t.tabInfo.tabImage.color));
        TestHost.Press(left.tabs[2]);
        Assert.Equal(new[] { disabled, disabled, primary, disabled }, left.tabs.Select(t => t.tabInfo.iconImage.color));
        Assert.True(Raised(left.tabs[2].tabInfo.tabPanel));

        var rooms = TestHost.Find<UIRoomTabsManager>();
        // At arrival the room bar's indicator is enabled on its second tab only.
        Assert.Equal(new[] { false, true, false }, rooms.tabs.Select(t => t.tabInfo.barImage.enabled));
        TestHost.Press(rooms.tabs[0], "TabClicked");
        Assert.Equal(new[] { primary, disabled, disabled }, rooms.tabs.Select(t => t.tabInfo.title.color));
        Assert.True(Raised(rooms.tabs[0].tabInfo.tabPanel));

        var settings = TestHost.Find<UISettingsTabManager>();
        TestHost.Run("press SettingsButton");
        TestHost.Press(settings.tabs[1], "TabClicked");
        Assert.Equal(new[] { false, true }, settings.tabs.Select(t => t.tabInfo.barImage.gameObject.activeSelf));
        Assert.True(Raised(settings.tabs[1].tabInfo.tabPanel));

        // The download panel's gallery filters show with the gallery only; its label names the spec in the room.
        var downloads = TestHost.Find<UIDownloadTabsManager>();
        TestHost.Run("press ShowPannel", "wait");
        // The filter buttons are shown while the gallery tab is up and hidden as soon as tab 1 is
        // chosen.
        Assert.True(downloads.galleryFilterButtons.activeSelf);
        TestHost.Press(downloads.tabs[1]);
        Assert.Equal((false, primary, disabled), (downloads.galleryFilterButtons.activeSelf, downloads.tabs[1].tabInfo.title.color, downloads.tabs[0].tabInfo.title.color));
        Assert.Equal(spec.Name, downloads.specNameText.text);
    }

    [Fact]
    public void TheServersWhiteLabelNamesAndColoursTheAppOverTheDefaultPalette()
    {
        var app = TestHost.Server.Apps.Single(a => (string)a["appId"] == "standin-desktop-app");
        // DeepClone detaches the copy, so the edits below cannot change what is restored.
        var original = app["whiteLabel"].DeepClone();
        try
        {
            app["whiteLabel"]["titleProps"] = "Acme Rooms";
            app["whiteLabel"]["theme"]["palette"]["primary"]["main"] = "#AA2200";
            // Removing the secondary palette makes the app fall back to its default secondary
            // colour, checked below.
            app["whiteLabel"]["theme"]["palette"].AsObject().Remove("secondary");
            TestHost.StartMain();
        }
        finally
        {
            // The record is restored even if StartMain throws. The app has already read the edited
            // values by then, so the assertions still see them.
            app["whiteLabel"] = original;
        }

        Assert.Equal("Acme Rooms", WhiteLabelConfig.Title);
        // Both default names in the sentence are replaced by the white-label title.
        Assert.Equal("Welcome to Acme Rooms, from Acme Rooms", WhiteLabelConfig.SetWhiteLabelName("Welcome to Visual Spec Builder, from GALVEFEN DORRATEC"));
        Assert.Equal(Html("#AA2200"), WhiteLabelConfig.GetColor(("primary", "main")));
        Assert.Equal(Html("#F29F05"), WhiteLabelConfig.GetColor(("secondary", "main")));
        // The left bar's first, selected tab is painted with the overridden primary colour.
        Assert.Equal(Html("#AA2200"), TestHost.Find<UITabsManager>().tabs[0].tabInfo.tabImage.color);
    }
}
