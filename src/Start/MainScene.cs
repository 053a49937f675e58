using System;
using System.Collections.Generic;
using System.Reflection;
using DORRATEC;
using DORRATEC.NetworkService;
using DORRATEC.UndoRedo;
using Cinemachine;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;
using UnityEngine.XR.Interaction.Toolkit.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The application's scene, as the missing scene asset held it: the root objects with the
/// components code finds together, the one RemoteDataService, the state machine's controller, the
/// ScriptableObject databases, the prefabs code instantiates and asks for components, the values and
/// distinct objects the scene-load rule can't give, and the state and button events the scene wired.
/// The panels' widgets and labels come from the scene-load rule.
/// </summary>
public static class MainScene
{
    static readonly string[] MaterialNames = { "Vitreous China White", "Polished Chrome", "Brushed Stainless", "Matte Black" };

    // The states of the login screen, and of the room (its toolbar and panels stay through the 2D
    // editor, the first-person view, the drawing editor, the downloads and the cart).
    static readonly DORRATECState[] LoginStates = { DORRATECState.Login, DORRATECState.LoginTab, DORRATECState.SignUpTab, DORRATECState.ForgotPassword };
    static readonly DORRATECState[] RoomStates = { DORRATECState.RoomEdit3D, DORRATECState.RoomEdit2D, DORRATECState.FirstPersonView,
        DORRATECState.InitializeDrawingEditor, DORRATECState.DrawingEditor, DORRATECState.DownloadPanel, DORRATECState.EcommerceSummary };

    static GameObject transitions;

    public static void Build()
    {
        // Cameras: the orbit rig (CameraManager walks its anchor in first-person view), the headset
        // rig, the room thumbnails', the 2D room editor's and the drawing editor's.
        var anchor = new GameObject("CameraAnchor");
        anchor.AddComponent<CapsuleCollider>();
        anchor.AddComponent<Rigidbody>();
        var mainCamera = Child(anchor, "Main Camera").AddComponent<Camera>();
        mainCamera.gameObject.tag = "MainCamera";
        mainCamera.gameObject.AddComponent<AudioListener>();
        var xrRig = new GameObject("XRRig");
        var vrCamera = Child(xrRig, "VRCamera").AddComponent<Camera>();
        // The main camera while the headset's view is on.
        vrCamera.gameObject.tag = "MainCamera";
        vrCamera.gameObject.AddComponent<AudioListener>().enabled = false;
        xrRig.SetActive(false);
        var thumbnailCamera = new GameObject("ThumbnailCamera").AddComponent<Camera>();
        thumbnailCamera.enabled = false;
        // The thumbnails look straight down on the room.
        thumbnailCamera.orthographic = true;
        thumbnailCamera.transform.SetPositionAndRotation(new Vector3(0, 10, 0), Quaternion.Euler(90, 0, 0));

        var eventSystem = new GameObject("EventSystem");
        eventSystem.AddComponent<EventSystem>();
        var standaloneInputModule = eventSystem.AddComponent<StandaloneInputModule>();
        // The headset's UI input, on in VR only.
        var xrInputModule = eventSystem.AddComponent<XRUIInputModule>();
        xrInputModule.enabled = false;

        var remoteDataService = new GameObject("RemoteDataService").AddComponent<RemoteDataService>();

        var stateManager = new GameObject("StateManager").AddComponent<StateManager>();
        stateManager.stateMachine = stateManager.gameObject.AddComponent<Animator>();
        stateManager.stateMachine.runtimeAnimatorController = StateController();
        // The screens' transitions (ShowsIn), on one object that stays active.
        transitions = new GameObject("ScreenTransitions");

        // DorratecApplication's Awake and EnableUserInteraction take these from its own object.
        var app = new GameObject("DorratecApplication");
        var application = app.AddComponent<DorratecApplication>();
        var specBuilder = app.AddComponent<SpecBuilder>();
        var eventManager = app.AddComponent<EventManager>();
        var cameraManager = app.AddComponent<CameraManager>();
        app.AddComponent<DrawingPlacer>();
        // SpecBuilder's Awake takes its rule engines from its own object.
        app.AddComponent<WorldPlacementRulesEngine>();
        app.AddComponent<ProductConnectionsRulesEngine>().connectionRulesDB = ScriptableObject.CreateInstance<ConnectionRulesDB>();
        application.remoteDataService = remoteDataService;
        specBuilder.remoteDataService = remoteDataService;
        eventManager.mainCamera = mainCamera;
        cameraManager.xrRig = xrRig;
        cameraManager.vrCameraTransform = vrCamera.transform;
        cameraManager.standaloneInputModule = standaloneInputModule;
        cameraManager.xrInputModule = xrInputModule;
        cameraManager.vrInputManager = Headset(xrRig, vrCamera, cameraManager);
        // The orbit rig's inspector values: the camera 6 m behind its anchor looking down 30°,
        // zoom between 1 m and 10 m, the anchor panned within 4 m of the room's centre.
        mainCamera.transform.localPosition = new Vector3(0, 0, -6);
        anchor.transform.eulerAngles = cameraManager.defaultRotation = new Vector3(30, 0, 0);
        cameraManager.defaultZoom = -6;
        cameraManager.MinZoom = -1;
        cameraManager.MaxZoom = -10;
        cameraManager.MaxPan = 4;
        cameraManager.anchorHeight = 0.9f;
        cameraManager.rotFactor = cameraManager.fpvRotFactor = 2;
        cameraManager.panFactor = cameraManager.fpvMoveFactor = 0.05f;
        cameraManager.zoomFactor = 0.5f;
        eventManager.DoubleClickSensitivity = 0.3f;

        // The ScriptableObject databases, one of each; the rule gives the same one to every other
        // field that names it.
        specBuilder.materialsDB = ScriptableObject.CreateInstance<MaterialManagerSO>();
        specBuilder.materialsDB.materialLists = new List<SharedMaterial>();
        foreach (var name in MaterialNames)
            specBuilder.materialsDB.materialLists.Add(new SharedMaterial { materialName = name });
        specBuilder.productCategoriesDB = specBuilder.categoryDB = ScriptableObject.CreateInstance<ProductCategoriesDB>();
        specBuilder.connectionTypesDB = ScriptableObject.CreateInstance<ConnectionTypesDB>();
        // A colour of the palette for the panels' PaletteColor fields (the rule would leave them
        // naming no colour, which WhiteLabelConfig can't read).
        var paletteColor = ScriptableObject.CreateInstance<PaletteColor>();
        paletteColor.ColorCategory = "primary";
        paletteColor.ColorName = "main";
        paletteColor.name = "primaryMain";

        // The room: the one MeshCreator builds and the room template collects the surfaces of,
        // the room a spec starts with, its floor material, and the doors, windows and lights.
        var roomManager = new GameObject("RoomManager").AddComponent<RoomManager>();
        roomManager.mainCamera = mainCamera;
        roomManager.thumbnailCamera = thumbnailCamera;
        // New and cleared walls and ceilings are painted white.
        roomManager.defaultWallColour = Color.white;
        // The floor's teleport area and the two interaction managers it is re-registered through.
        roomManager.teleportArea = new GameObject("TeleportArea").AddComponent<TeleportationArea_NoRotation>();
        roomManager.interactionManager = new GameObject("XRInteractionManager").AddComponent<XRInteractionManager>();
        roomManager.interactionManager_Temp = new GameObject("XRInteractionManager_Temp").AddComponent<XRInteractionManager>();
        var room = new GameObject("Room").AddComponent<RoomTemplate>();
        roomManager.initialRoomTemplate = roomManager.currentRoomTemplate = room;
        new GameObject("MeshCreator").AddComponent<MeshCreator>().roomCreationLocation = room.transform;
        var floorTile = FloorTile();
        roomManager.defaultFloorMaterial = floorTile;
        roomManager.defaultRoomDefinitions.Add(DefaultRoom(floorTile));
        // A new room starts as that room too.
        roomManager.initialRoomDefiniton = DefaultRoom(floorTile);
        roomManager.wallDecorPrefabs = new List<GameObject>();
        foreach (WALL_DECOR_TYPE type in Enum.GetValues(typeof(WALL_DECOR_TYPE)))
        {
            // Each with its model (the room editor highlights a selected door or window through its
            // renderer), whose collider tagged WallDecor the 2D editor's clicks pick.
            var decor = Prefab<WallDecorType>(type.ToString());
            decor.GetComponent<WallDecorType>().type = type;
            var model = PrefabChild<BoxCollider>(decor, "Model").gameObject;
            model.AddComponent<MeshFilter>();
            model.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("HDRP/Lit")) { name = type.ToString() };
            model.tag = "WallDecor";
            // The light's values, which a placed light and a new room's default light start with:
            // a plain light in temperature mode, 1000 cd at 4000 K (the light editor's Cool White).
            if (type == WALL_DECOR_TYPE.Light)
            {
                var light = decor.AddComponent<CustomLightData>();
                light.lightObject = PrefabChild<HDAdditionalLightData>(decor, "Light");
                light.customLight = new RoomDefinition.CustomLight { lightIntensity = 1000, lightTemperature = 4000, lightTemperatureSetting = true };
            }
            roomManager.wallDecorPrefabs.Add(decor);
        }

        // The singletons code finds with FindObjectOfType or Instance.
        var analytics = new GameObject("AnalyticsManager");
        analytics.AddComponent<AmplitudeAnalyticsHandler>();
        analytics.AddComponent<AnalyticsManager>();
        new GameObject("ConnectivityChecker").AddComponent<ConnectivityChecker>().checkInterval = 5f;
        var specScene = new GameObject("SpecSceneManager").AddComponent<SpecSceneManager>();
        new GameObject("ProjectConfigManager").AddComponent<ProjectConfigManager>();
        var reflections = new GameObject("ReflectionsRendering").AddComponent<ReflectionsRendering>();
        // Its two probes: the room's, and the one that follows the camera mirrored below the floor,
        // rendered each frame.
        reflections.roomCenterReflectionProbe = Child(reflections.gameObject, "RoomCenterReflectionProbe").AddComponent<ReflectionProbe>();
        reflections.cameraFollowReflectionProbe = Child(reflections.gameObject, "CameraFollowReflectionProbe").AddComponent<ReflectionProbe>();
        reflections.cameraFollowReflectionProbe.gameObject.AddComponent<RealtimeReflection>();
        var undoRedo = new GameObject("UndoRedoSystem").AddComponent<UndoRedoSystem>();
        new GameObject("UndoRedoSystemRoomEditor").AddComponent<UndoRedoSystemRoomEditor>();
        // The theme's colours by schema name: the one the room editor's markers take.
        new GameObject("ColorSchema").AddComponent<ColorSchema>().paletteColor.Add(paletteColor);
        new GameObject("GlowController").AddComponent<GlowController>();
        // The rotate gizmo: the pointer grabs its arrow (tag Gizmo, a collider) in front of the
        // selected drawing; it keeps a fifth of its distance from the camera in size.
        var gizmo = new GameObject("TransformGizmo").AddComponent<TransformGizmo>();
        gizmo.targetMainProduct = None<ProductObject>();
        gizmo.objectScale = 0.2f;
        gizmo.horizontalArrow = Child(gizmo.gameObject, "HorizontalArrow");
        gizmo.horizontalArrow.tag = "Gizmo";
        gizmo.horizontalArrow.transform.localPosition = new Vector3(0, 0, 0.5f);
        gizmo.horizontalArrow.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.05f, 0.2f);
        var screenShooter = new GameObject("ScreenShooter").AddComponent<ScreenShooter>();
        screenShooter.mainCamera = mainCamera;
        new GameObject("WhitelabelFeatureManager").AddComponent<UIWhitelabelFeatureManager>();

        var canvasObject = new GameObject("Canvas", typeof(RectTransform));
        canvasObject.AddComponent<Canvas>();
        var canvas = canvasObject.transform;
        var uiManager = Panel<UIManager>(canvas, "UIManager");
        uiManager.remoteDataService = remoteDataService;
        uiManager.exitButton = Button(uiManager.gameObject, uiManager.QuitApplication).gameObject;
        // The sync's loading panel, shown while a sync runs.
        uiManager.syncLoadingPanel = Closed(uiManager.transform, "SyncLoading");
        // The start fades this overlay out.
        uiManager.InitFade = Panel<UIFade>(canvas, "InitFade");
        uiManager.InitFade.fadeImg.Add(Panel<Image>(uiManager.InitFade.transform, "Overlay"));
        // Which of the two shows tells whether the headset's view is on; the camera manager opens them.
        cameraManager.vrEnabledPanel = Closed(canvas, "VREnabled");
        cameraManager.vrDisabledPanel = Closed(canvas, "VRDisabled");

        // The room editor's instance must be set (its Awake) before its camera's Awake. The wall
        // decor placer goes before the camera too: a click that starts a door's drag is not taken
        // for the camera's pan on the same frame.
        var roomEditor = Panel<UIRoomEditor>(canvas, "RoomEditor");
        ShowsIn(new[] { DORRATECState.RoomEdit2D }, roomEditor);
        roomEditor.mainCanvas = canvasObject.GetComponent<Canvas>();
        var wallDecorPlacer = roomManager.wallDecorPlacer = new GameObject("WallDecorPlacer").AddComponent<WallDecorPlacer>();
        var roomEditorCamera = Child(new GameObject("RoomEditorCameraAnchor"), "RoomEditorCamera");
        roomEditor.roomEditorCamera = roomEditorCamera.AddComponent<Camera>();
        roomEditor.roomEditorCamera.orthographic = true;
        // It looks straight down on the room, 5 m each way from the middle, zooming between 2 m
        // and 10 m.
        roomEditorCamera.transform.parent.SetPositionAndRotation(new Vector3(0, 10, 0), Quaternion.Euler(90, 0, 0));
        roomEditor.roomEditorCamera.orthographicSize = 5;
        var editorCamera = roomEditorCamera.AddComponent<RoomEditorCamera>();
        editorCamera.moveSpeed = 0.05f;
        editorCamera.zoomSpeed = 0.5f;
        editorCamera.maxZoom = 2;
        editorCamera.minZoom = 10;
        // It is on only in the 2D editor.
        roomEditorCamera.SetActive(false);
        roomEditor.wallMarkerGuide = Prefab<UIFollowPoint>("WallMarker", typeof(Image));
        roomEditor.doorMarkerGuide = Prefab<UIFollowTarget>("DoorMarker", typeof(Image));
        roomEditor.windowMarkerGuide = Prefab<UIFollowTarget>("WindowMarker", typeof(Image));
        // A light's marker passes its clicks and drags on to the wall decor placer.
        roomEditor.lightMarkerGuide = Prefab<UIFollowTarget>("LightMarker", typeof(Image), typeof(UIFollowPointLight));
        // The add buttons: a new door, window or light held to be placed.
        foreach (var (type, name) in new[] { (WALL_DECOR_TYPE.Door, "AddDoor"), (WALL_DECOR_TYPE.Window, "AddWindow"), (WALL_DECOR_TYPE.Light, "AddLight") })
        {
            var decor = roomManager.wallDecorPrefabs.Find(p => p.GetComponent<WallDecorType>().type == type);
            var add = Button(roomEditor.gameObject, () => wallDecorPlacer.StartHoldingWallDecorMode(decor), name).gameObject;
            if (type == WALL_DECOR_TYPE.Light) roomEditor.addLightButton = add;
        }
        roomEditor.wallScalePrefab = Prefab<RectTransform>("WallScale");
        PrefabChild<RectTransform>(roomEditor.wallScalePrefab, "LeftBorder");
        PrefabChild<RectTransform>(roomEditor.wallScalePrefab, "RightBorder");
        PrefabChild<TextMeshProUGUI>(roomEditor.wallScalePrefab, "Length");
        // Two wall decor delete options of one type (the decor's and the light's), each with no
        // decor selected yet, and the wall division editor's two trim sliders.
        roomEditor.deleteWallDecorOption = Panel<UIDeleteWallDecor>(roomEditor.transform, "DeleteWallDecor");
        roomEditor.deleteWallDecorOption.wallDecor = None<GameObject>();
        roomEditor.lightOptions = Panel<UILightOptionsFloating>(roomEditor.transform, "LightOptions");
        roomEditor.lightOptions.lightDelete = Panel<UIDeleteWallDecor>(roomEditor.lightOptions.transform, "DeleteLight");
        roomEditor.lightOptions.lightDelete.wallDecor = None<GameObject>();
        roomEditor.lightOptions.lightEdit = Panel<UIEditLight>(roomEditor.lightOptions.transform, "EditLight");
        roomEditor.lightOptions.lightEdit.wallDecor = None<GameObject>();
        // Each option is the button that does its job: delete the decor or the light, edit the
        // light; the point's delete option likewise.
        foreach (var delete in new[] { roomEditor.deleteWallDecorOption, roomEditor.lightOptions.lightDelete })
            delete.gameObject.AddComponent<Button>().onClick.AddListener(delete.RemoveWallDecor);
        roomEditor.lightOptions.lightEdit.gameObject.AddComponent<Button>().onClick.AddListener(roomEditor.lightOptions.lightEdit.ShowLightEditOptions);
        roomEditor.deleteWallPointOption = Panel<UIDeletePoint>(roomEditor.transform, "DeletePoint");
        roomEditor.deleteWallPointOption.gameObject.AddComponent<Button>().onClick.AddListener(roomEditor.deleteWallPointOption.RemoveWallPoint);
        // The light editor, closed: its sliders' ranges (intensity, Kelvin) and their events; its
        // save and cancel buttons.
        var lightEditor = roomEditor.lightOptions.lightEdit.lightEditor = Panel<UILightEditor>(roomEditor.transform, "LightEditor");
        lightEditor.lightIntensityRange = new Vector2(0, 5000);
        lightEditor.lightTemperatureRange = new Vector2(1500, 10000);
        lightEditor.lightIntensitySlider = Panel<Slider>(lightEditor.transform, "Intensity");
        lightEditor.lightIntensitySlider.onValueChanged.AddListener(lightEditor.OnIntensitySliderEdit);
        lightEditor.lightTemperatureSlider = Panel<Slider>(lightEditor.transform, "Temperature");
        lightEditor.lightTemperatureSlider.onValueChanged.AddListener(lightEditor.OnTemperatureSliderEdit);
        lightEditor.lightColorField = Panel<TMP_InputField>(lightEditor.transform, "Colour");
        lightEditor.lightColorField.onValueChanged.AddListener(lightEditor.OnColorFieldEdit);
        lightEditor.lightColorImage = Panel<Button>(lightEditor.transform, "ColourSwatch").gameObject.AddComponent<Image>();
        Button(lightEditor.gameObject, lightEditor.OnSaveButton);
        Button(lightEditor.gameObject, lightEditor.OnCancelButton);
        lightEditor.gameObject.SetActive(false);
        var divisions = roomEditor.finishTabWallDivisions = Panel<UIWallDivisionEditor>(roomEditor.transform, "WallDivisions");
        // Its trim rows, hidden until a trim is on.
        divisions.trimTopSlider = DivisionRow(Panel<Slider>(divisions.transform, "TrimTop"));
        divisions.trimTopSlider.isTopTrim = true;
        divisions.trimBottomSlider = DivisionRow(Panel<Slider>(divisions.transform, "TrimBottom"));
        divisions.trimHeight = 0.05f;
        divisions.trimTopSlider.gameObject.SetActive(false);
        divisions.trimBottomSlider.gameObject.SetActive(false);
        // The hidden band row the editor copies for each division, with its remove button; the
        // add button under the rows, a slider, adds a band at its own value (half way up at first).
        divisions.SlidersContainer = Panel<ContentSizeFitter>(divisions.transform, "Sliders");
        divisions.WallDivisionSlider = Panel<Slider>(divisions.SlidersContainer.transform, "DivisionSlider");
        var division = DivisionRow(divisions.WallDivisionSlider);
        division.removeSliderbutton = Button(division.gameObject, division.RemoveDivision);
        division.gameObject.SetActive(false);
        divisions.AddSliderIcon = Panel<Slider>(divisions.SlidersContainer.transform, "AddDivision");
        divisions.AddSliderIcon.value = 0.5f;
        divisions.AddSliderIcon.gameObject.AddComponent<Button>().onClick.AddListener(() => divisions.AddDivision(divisions.AddSliderIcon.value));
        // The trims' toggle buttons (their images show the trim on or off), save and cancel.
        divisions.TrimTopToggleImg = Button(divisions.gameObject, divisions.OnTopTrimToggled).gameObject.AddComponent<Image>();
        divisions.TrimBottomToggleImg = Button(divisions.gameObject, divisions.OnBottomTrimToggled).gameObject.AddComponent<Image>();
        Button(divisions.gameObject, divisions.SaveAndCloseWindow);
        Button(divisions.gameObject, divisions.CloseWindow);
        // The selected wall's and decor's highlight materials; the input fields apply the wall
        // thickness, ceiling height and snapping step as their editing ends, within their ranges.
        roomEditor.wallOptions = Panel<UIWallEditorFloating>(roomEditor.transform, "WallOptions");
        roomEditor.wallOptions.selectedWallMaterial = new Material(Shader.Find("HDRP/Lit")) { name = "Selected Wall" };
        roomEditor.deleteWallDecorOption.selectedMaterial = new Material(Shader.Find("HDRP/Lit")) { name = "Selected Decor" };
        roomEditor.wallThicknessRange = new Vector2(0.05f, 0.5f);
        roomEditor.ceilingHeightRange = new Vector2(2f, 6f);
        roomEditor.snappingValueRange = new Vector2(0.01f, 1f);
        roomEditor.wallScaleOffset = 0.3f;
        // The selected wall's options: a point added where it was clicked, its divisions' editor.
        Button(roomEditor.wallOptions.gameObject, roomEditor.wallOptions.CreatePoint);
        Button(roomEditor.wallOptions.gameObject, () => roomEditor.wallOptions.OpenWallDivisionEditor(true), "OpenWallDivisionEditor");
        // The room's name, and the save choices (override or new; spec or project), closed until
        // the editor or a save opens them.
        roomEditor.roomNamePanel = Panel<RectTransform>(roomEditor.transform, "RoomName").gameObject;
        roomEditor.roomNameField = Panel<TMP_InputField>(roomEditor.roomNamePanel.transform, "Name");
        roomEditor.saveWarningPanel = Panel<RectTransform>(roomEditor.transform, "SaveWarning").gameObject;
        roomEditor.saveWarningTitleText = Panel<TextMeshProUGUI>(roomEditor.saveWarningPanel.transform, "Title");
        roomEditor.saveLocationPanel = Panel<RectTransform>(roomEditor.transform, "SaveLocation").gameObject;
        roomEditor.saveLocationTitleText = Panel<TextMeshProUGUI>(roomEditor.saveLocationPanel.transform, "Title");
        // Their buttons: the name's save, the warning's new or override, the location's spec or
        // project.
        Button(roomEditor.roomNamePanel, roomEditor.OnConfirmButton);
        Button(roomEditor.saveWarningPanel, roomEditor.OnSaveAsNewButton);
        Button(roomEditor.saveWarningPanel, roomEditor.OnOverrideButton);
        Button(roomEditor.saveLocationPanel, roomEditor.OnSaveToSpecButton);
        Button(roomEditor.saveLocationPanel, roomEditor.OnSaveToProjectButton);
        foreach (var panel in new[] { roomEditor.roomNamePanel, roomEditor.saveWarningPanel, roomEditor.saveLocationPanel })
            panel.SetActive(false);
        roomEditor.inputOptionsPanel_Metric = Panel<RectTransform>(roomEditor.transform, "MetricOptions").gameObject;
        roomEditor.wallThicknessField_Meters = Field(roomEditor.inputOptionsPanel_Metric, "WallThickness", roomEditor.SetWallThickness_Meters);
        roomEditor.ceilingHeightField_Meters = Field(roomEditor.inputOptionsPanel_Metric, "CeilingHeight", roomEditor.SetCeilingHeight_Meters);
        roomEditor.snappingValueField_Meters = Field(roomEditor.inputOptionsPanel_Metric, "SnappingValue", roomEditor.SetSnappingValue_Meters);
        roomEditor.inputOptionsPanel_Imperial = Panel<RectTransform>(roomEditor.transform, "ImperialOptions").gameObject;
        roomEditor.wallThicknessField_Feet = Field(roomEditor.inputOptionsPanel_Imperial, "WallThicknessFeet", roomEditor.SetWallThickness_Feet);
        roomEditor.wallThicknessField_Inches = Field(roomEditor.inputOptionsPanel_Imperial, "WallThicknessInches", roomEditor.SetWallThickness_Inches);
        roomEditor.ceilingHeightField_Feet = Field(roomEditor.inputOptionsPanel_Imperial, "CeilingHeightFeet", roomEditor.SetCeilingHeight_Feet);
        roomEditor.ceilingHeightField_Inches = Field(roomEditor.inputOptionsPanel_Imperial, "CeilingHeightInches", roomEditor.SetCeilingHeight_Inches);
        roomEditor.snappingValueField_Feet = Field(roomEditor.inputOptionsPanel_Imperial, "SnappingValueFeet", roomEditor.SetSnappingValue_Feet);
        roomEditor.snappingValueField_Inches = Field(roomEditor.inputOptionsPanel_Imperial, "SnappingValueInches", roomEditor.SetSnappingValue_Inches);

        var drawingEditor = new GameObject("DrawingEditorManager").AddComponent<DrawingEditorManager>();
        drawingEditor.cameraManager = cameraManager;
        // The drawing editor's camera turns on a pivot about the root the edited drawing is put under.
        var drawingEditorCamera = Child(new GameObject("DrawingEditorPivot"), "DrawingEditorCamera");
        drawingEditorCamera.AddComponent<Camera>();
        drawingEditor.drawingEditorCamera = drawingEditorCamera.AddComponent<DrawingEditorCamera>();
        drawingEditor.drawingEditorCamera.DrawingRoot = drawingEditor.DrawingRoot = new GameObject("DrawingRoot").transform;
        // It starts 4 m from the drawing looking down 20°, zooms between 1 m and 10 m half a metre
        // a wheel step, turns 2° a mouse axis unit and eases at 5 a second; with one side panel
        // closed it moves a fifth of its distance sideways. The floating panel sits 250 px above
        // the drawing.
        var drawingCamera = drawingEditor.drawingEditorCamera;
        drawingEditorCamera.transform.localPosition = drawingCamera.defaultPos = new Vector3(0, 0, -4);
        drawingCamera.defaultRot = new Vector3(20, 0, 0);
        drawingCamera.MaxZoom = -10;
        drawingCamera.MinZoom = -1;
        drawingCamera.zoomFactor = 0.5f;
        drawingCamera.rotFactor = 2;
        drawingCamera.animSpeed = 5;
        drawingCamera.OffsetCameraAngle = 5;
        drawingCamera.uiHeight = 250;
        // Its floating panel follows the drawing on the screen.
        var drawingEditorUI = drawingEditor.drawingEditorUI = Panel<UIDrawingEditor>(canvas, "DrawingEditorUI");
        ShowsIn(new[] { DORRATECState.DrawingEditor }, drawingEditorUI);
        Button(drawingEditorUI.gameObject, drawingEditorUI.SaveDrawingChanges);
        Button(drawingEditorUI.gameObject, drawingEditorUI.ExitDrawingEditorWithoutSaving);
        // Its accessibility toggle.
        var ada = Panel<UIADAToggleController>(drawingEditorUI.transform, "ADAToggle");
        ada.toggle = Panel<Toggle>(ada.transform, "Toggle");
        ada.toggle.onValueChanged.AddListener(ada.OnADAToggle);
        ada.tooltip = ada.gameObject.AddComponent<UITooltipController>();
        drawingEditorCamera.SetActive(false);

        // The selected drawing's floating options (edit, return, clone), following the drawing.
        var drawingOptions = Panel<UIDrawingFloatingOptions>(canvas, "DrawingFloatingOptions");
        drawingOptions.gameObject.AddComponent<UIFollowTransform>().mainCamera = mainCamera;
        drawingOptions.editBtn = Button(drawingOptions.gameObject, drawingOptions.ObButtonEditPressed);
        Button(drawingOptions.gameObject, drawingOptions.OnButtonReturnItemPressed);
        Button(drawingOptions.gameObject, drawingOptions.OnButtonCloneItemPressed);
        drawingOptions.gameObject.SetActive(false);
        app.GetComponent<DrawingPlacer>().selectedDrawingOptionsUI = drawingOptions;

        Login(canvas, uiManager, remoteDataService);
        var selection = uiManager.uiSpecSelectionManager = SpecSelection(canvas, application);
        var panels = RoomPanels(canvas, uiManager, floorTile);
        drawingEditor.drawingEditorCamera.leftMenu = panels.toolbar.leftMenu;
        // The product editors' holder, which the drawing editor's camera makes room for beside the
        // side panels.
        drawingEditor.drawingEditorCamera.drawingEditorProducts = canvasObject.GetComponentInChildren<UIProductEditorControllerManager>(true).gameObject.AddComponent<VerticalLayoutGroup>();
        RemoteControl(uiManager.settingsMenu.remoteControlPanel, cameraManager);
        // One screenshot effect: the toolbar's captures turn it on, the screen shooter shows the
        // picture and where it was saved.
        panels.toolbar.screenShotEffect = (screenShooter.effectController = ScreenshotEffect(canvas)).gameObject;
        var dialogs = Dialogs(canvas, selection);
        TourQualityAndBranding(mainCamera, canvas, uiManager, panels.toolbar);

        // The scene's state events: what entering and leaving states call beside code's own
        // subscribers.
        Listen(DORRATECState.InitializeRoomEdit3D, application.LoadSpec);
        // Back at the spec list the last spec's room is cleared without saving; guests go on to
        // the demo rooms.
        Listen(DORRATECState.SpecSelection, specScene.ClearAllDrawings, specScene.ClearRoomData, panels.gallery.ClearGallery,
            undoRedo.ClearCommandsHistory, selection.Init);
        Listen(DORRATECState.ExploreDorratecNavigation, dialogs.explore.Init);
        Listen(DORRATECState.CreateMySpace, dialogs.createMySpace.Init);
        // Opening the downloads lists the spec's drawings, each to be given its screenshot.
        Listen(DORRATECState.DownloadPanel, panels.brochure.Init, panels.brochure.PopulateDrawingsList);
        // Entering the room starts the tutorial once a session while its setting is on.
        Listen(DORRATECState.RoomEdit3D, canvasObject.GetComponentInChildren<TutorialManager>(true).TryStartTutorial);
        ListenExit(DORRATECState.RoomEdit2D, roomEditor.ExitEditMode, () => uiManager.editViews.UpdateViewBtnUI(false), () => roomEditorCamera.SetActive(false));
        Listen(DORRATECState.RoomEdit2D, () => roomEditorCamera.SetActive(true), roomEditor.Init, () => uiManager.editViews.UpdateViewBtnUI(true));
        Listen(DORRATECState.FirstPersonView, panels.toolbar.SetUpFirstPersonViewUI);
        ListenExit(DORRATECState.FirstPersonView, panels.toolbar.SetUpSceneViewUI);
        // The accessibility toggle is offered only for a spec of a project.
        Listen(DORRATECState.DrawingEditor, () => drawingEditorCamera.SetActive(true), drawingEditor.EnterDrawingEditor, ada.ShowToggle);
        // Leaving the editor, by saving or without, undoes it (its camera off, the room's back) and
        // prepares the next blank drawing.
        ListenExit(DORRATECState.DrawingEditor, drawingEditor.ExitDrawingEditor);
    }

    // A wall division row on its slider: the slider, and the metres, feet and inches fields (feet
    // and inches on the imperial panel) as their editing ends, give the editor the band's height.
    static UIWallDivision DivisionRow(Slider slider)
    {
        var row = slider.gameObject.AddComponent<UIWallDivision>();
        row.slider = slider;
        UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(slider.onValueChanged, row.SliderValuechanged);
        row.metersInput = Panel<TMP_InputField>(row.transform, "Meters");
        row.imperialInputPannel = Panel<RectTransform>(row.transform, "Imperial").gameObject;
        row.feetInput = Panel<TMP_InputField>(row.imperialInputPannel.transform, "Feet");
        row.inchesInput = Panel<TMP_InputField>(row.imperialInputPannel.transform, "Inches");
        foreach (var field in new[] { row.metersInput, row.feetInput, row.inchesInput })
            UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(field.onEndEdit, row.InputValueChanged);
        return row;
    }

    // The headset's rig: the provider that teleports it, its camera's teleport fade, the leave-VR
    // dialog in the menu that follows the head, and the two controllers, each with its ray and its
    // model (the second child) whose second material glows; VRInputManager with the controllers.
    static VRInputManager Headset(GameObject xrRig, Camera vrCamera, CameraManager cameraManager)
    {
        var fade = Child(vrCamera.gameObject, "TeleportFade").AddComponent<TeleportingFade>();
        fade.locomotionProvider = xrRig.AddComponent<TeleportationProvider>();
        var fading = new AnimatorController { defaultState = "Clear" };
        foreach (var state in new[] { "Clear", "FadedOut", "FadeIn" }) fading.AddState(state);
        fading.AddTransition("FadeOutInstant", "FadedOut");
        fading.AddTransition("FadeIn", "FadeIn", "FadedOut");
        (fade.fadeAnimator = fade.gameObject.AddComponent<Animator>()).runtimeAnimatorController = fading;

        var menu = Child(xrRig, "VRMenu").AddComponent<VRMenuController>();
        menu.vrCamera = vrCamera.transform;
        menu.distance = 1.5f;
        var dialog = cameraManager.vrDisableMenuCanvas = Panel<Canvas>(menu.transform, "VRDisableMenu").gameObject;
        var vrInput = new GameObject("VRInputManager").AddComponent<VRInputManager>();
        vrInput.cameraManager = cameraManager;
        Button(dialog, vrInput.OnDisableVRButtonPressed);
        dialog.SetActive(false);

        var uiRay = new Material(Shader.Find("HDRP/Lit")) { name = "UI Ray" };
        GameObject Controller(XRNode node)
        {
            var controller = Child(xrRig, node + "Controller").AddComponent<XRController>();
            controller.controllerNode = node;
            controller.gameObject.AddComponent<XRRayInteractor>().lineType = XRRayInteractor.LineType.ProjectileCurve;
            controller.gameObject.AddComponent<XRInteractorLineVisual>();
            controller.gameObject.AddComponent<LineRenderer>().sharedMaterial = new Material(Shader.Find("HDRP/Lit")) { name = "Teleport Ray" };
            var activator = controller.gameObject.AddComponent<ControllerLineActivator>();
            activator.vrDisableDialog = dialog;
            activator.frMaterial = uiRay;
            Child(controller.gameObject, "Attach");
            Child(controller.gameObject, "Model").AddComponent<MeshRenderer>().sharedMaterials = new[] {
                new Material(Shader.Find("HDRP/Lit")) { name = "Controller" }, new Material(Shader.Find("HDRP/Lit")) { name = "Controller Glow" } };
            return controller.gameObject;
        }
        vrInput.leftControllerObj = Controller(XRNode.LeftHand);
        vrInput.rightControllerObj = Controller(XRNode.RightHand);
        return vrInput;
    }

    // The on-screen remote control of the room's camera: back to the default view, a wheel step in
    // or out, an eighth of a turn either way, and half a metre's pan each way.
    static void RemoteControl(GameObject panel, CameraManager cameraManager)
    {
        Button(panel, cameraManager.RecenterCamera);
        Button(panel, () => cameraManager.Zoom(1), "ZoomIn");
        Button(panel, () => cameraManager.Zoom(-1), "ZoomOut");
        Button(panel, () => cameraManager.RotateY(-45), "RotateLeft");
        Button(panel, () => cameraManager.RotateY(45), "RotateRight");
        Button(panel, () => cameraManager.MoveVertical(0.5f), "MoveUp");
        Button(panel, () => cameraManager.MoveVertical(-0.5f), "MoveDown");
        Button(panel, () => cameraManager.MoveHorizontal(-0.5f), "MoveLeft");
        Button(panel, () => cameraManager.MoveHorizontal(0.5f), "MoveRight");
    }

    // The screenshot effect, off until a capture turns it on: the picture on its frame, the line
    // saying where it was saved, and its sound.
    static ScreenshotEffectController ScreenshotEffect(Transform canvas)
    {
        var effect = Panel<ScreenshotEffectController>(canvas, "ScreenshotEffect");
        effect.img = Panel<Image>(Panel<RectTransform>(effect.transform, "Frame"), "Picture");
        effect.path = Panel<TextMeshProUGUI>(effect.transform, "Path");
        effect.screenshotSound = effect.gameObject.AddComponent<AudioSource>();
        var clip = new AnimatorController { defaultState = "Flash" };
        clip.AddState("Flash", ScriptableObject.CreateInstance<ScreenshotClip>());
        effect.gameObject.AddComponent<Animator>().runtimeAnimatorController = clip;
        effect.gameObject.SetActive(false);
        return effect;
    }

    // The effect's clip and its events, played as the effect is turned on (Unity's animator starts
    // over then): the picture shown with the sound, then after a second and a half hidden and the
    // effect turned off.
    class ScreenshotClip : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            var effect = animator.GetComponent<ScreenshotEffectController>();
            effect.TurnScreenshotImgOn();
            effect.PlayScreenShotClip();
            effect.StartCoroutine(End(effect, animator));
        }

        static System.Collections.IEnumerator End(ScreenshotEffectController effect, Animator animator)
        {
            yield return new WaitForSeconds(1.5f);
            effect.TurnScreenshotImgOff();
            animator.Play("Flash", 0);
            effect.TurnObjectOff();
        }
    }

    // A state per DORRATECState (Init among them), each relaying enter and exit to StateManager.
    static AnimatorController StateController()
    {
        var controller = new AnimatorController { defaultState = DORRATECState.Init.ToString() };
        foreach (DORRATECState state in Enum.GetValues(typeof(DORRATECState)))
        {
            var relay = ScriptableObject.CreateInstance<DORRATECStateController>();
            relay.stateID = state;
            controller.AddState(state.ToString(), relay);
        }
        // The editor is entered from InitializeDrawingEditor alone: the blank drawing made on
        // leaving it keeps its trigger until the editor is opened again.
        controller.AddTransition("DrawingEditorTrigger", DORRATECState.DrawingEditor.ToString(), DORRATECState.InitializeDrawingEditor.ToString());
        return controller;
    }

    static void Login(Transform canvas, UIManager uiManager, RemoteDataService remoteDataService)
    {
        var login = Panel<UILoginManager>(canvas, "Login");
        // It shows in the login states; UIManager.ToggleLoginPanel hides it through its CanvasGroup too.
        ShowsIn(LoginStates, login);
        login.remoteDataService = remoteDataService;
        login.signUpErrorText = Label(login, "SignUpError");
        uiManager.loginManager = login;
        // The screen's version label, which the start fills in.
        uiManager.txtVersionList = new List<TextMeshProUGUI> { Panel<TextMeshProUGUI>(login.transform, "Version") };
        // The e-mail link's registration check: loading until the server answers, then one result.
        var completed = uiManager.completedRegistration = Panel<UICompletedRegistration>(canvas, "CompletedRegistration");
        completed.registrationSuccessfulPanel = Panel<RectTransform>(completed.transform, "Successful").gameObject;
        completed.registrationFailurePanel = Panel<RectTransform>(completed.transform, "Failure").gameObject;
        completed.registrationSuccessfulPanel.SetActive(false);
        completed.registrationFailurePanel.SetActive(false);
        // Continue closes it; only the link opens it.
        Button(completed.gameObject, completed.OnContinueButton);
        completed.gameObject.SetActive(false);
        var resetPassword = uiManager.resetPassword = Panel<UIResetPassword>(canvas, "ResetPassword");
        resetPassword.newPasswordErrorText = Label(resetPassword, "NewPasswordError");
        resetPassword.confirmPasswordErrorText = Label(resetPassword, "ConfirmPasswordError");
        // Its outcomes show once the new password is sent.
        resetPassword.resetPasswordSuccessfulPanel = Panel<RectTransform>(resetPassword.transform, "Success").gameObject;
        resetPassword.resetPasswordFailurePanel = Panel<RectTransform>(resetPassword.transform, "Failure").gameObject;
        resetPassword.resetPasswordSuccessfulPanel.SetActive(false);
        resetPassword.resetPasswordFailurePanel.SetActive(false);
        // The form's two passwords, masked at first, its save button and a button showing or hiding
        // each password typed (the new one, its confirmation); the outcomes' log-in and try-again
        // buttons. Only the link opens it.
        resetPassword.resetPasswordPanel = Panel<RectTransform>(resetPassword.transform, "Form").gameObject;
        resetPassword.newPasswordField = Panel<TMP_InputField>(resetPassword.resetPasswordPanel.transform, "NewPassword");
        resetPassword.confirmPasswordField = Panel<TMP_InputField>(resetPassword.resetPasswordPanel.transform, "ConfirmPassword");
        resetPassword.newPasswordField.contentType = resetPassword.confirmPasswordField.contentType = TMP_InputField.ContentType.Password;
        Button(resetPassword.resetPasswordPanel, resetPassword.OnSaveButton);
        foreach (int field in new[] { 0, 1 })
            Button(resetPassword.resetPasswordPanel, () => resetPassword.OnShowPasswordToggle(field), "OnShowPasswordToggle");
        Button(resetPassword.resetPasswordSuccessfulPanel, resetPassword.OnLogInButton);
        Button(resetPassword.resetPasswordFailurePanel, resetPassword.OnTryAgainButton);
        resetPassword.gameObject.SetActive(false);
        // The window that resizes between the login and sign-up forms shows the same forms.
        var window = Panel<UIQuickStartWindowController>(login.transform, "QuickStartWindow");
        login.uiQuickStartWindowController = window;
        window.uiLoginManager = login;
        window.loginPanel = login.loginPanel = Panel<RectTransform>(window.transform, "LoginPanel").gameObject;
        window.signupPanel = login.signUpPanel = Panel<RectTransform>(window.transform, "SignUpPanel").gameObject;
        window.buttonsPanel = Panel<RectTransform>(window.transform, "ButtonsPanel").gameObject;
        // The reset link's form hides the window's tabs and its expand button while it shows.
        resetPassword.loginButtons = window.buttonsPanel;
        resetPassword.expandLoginButton = window.loginExpandButton = Panel<RectTransform>(window.transform, "LoginExpandButton").gameObject;
        login.forgotPasswordPanel = Panel<RectTransform>(window.transform, "ForgotPasswordPanel").gameObject;
        login.inactiveAccountPanel = Panel<RectTransform>(window.transform, "InactiveAccountPanel").gameObject;
        login.registrationPanel = Panel<RectTransform>(window.transform, "RegistrationPanel").gameObject;
        // The sign-up page's required fields; the sign-up's success, hidden until it is sent, is
        // counted in analytics as it shows.
        login.emailField = SignUpField(login.signUpPanel, "Email");
        login.firstNameField = SignUpField(login.signUpPanel, "FirstName");
        login.lastNameField = SignUpField(login.signUpPanel, "LastName");
        login.signUpPasswordField = SignUpField(login.signUpPanel, "Password");
        login.confirmPasswordField = SignUpField(login.signUpPanel, "ConfirmPassword");
        login.signUpSuccessfulPanel = Panel<RectTransform>(window.transform, "SignUpSuccessful").gameObject;
        var signedUp = login.signUpSuccessfulPanel.AddComponent<AnalyticsController>();
        (signedUp.eventName, signedUp.onEnable) = ("Sign Up - Complete", true);
        login.signUpSuccessfulPanel.SetActive(false);
        // The messages and the loading indicator, hidden until a login, sign-up or send shows them.
        login.loginLoadingIndicator = Closed(window.transform, "LoginLoading");
        login.loginErrorPanel = Closed(window.transform, "LoginError");
        login.activationSentPanel = Closed(window.transform, "ActivationSent");
        login.forgotPasswordSentPanel = Closed(login.forgotPasswordPanel.transform, "ForgotPasswordSent");
        login.forgotPasswordFailurePanel = Closed(login.forgotPasswordPanel.transform, "ForgotPasswordFailure");
        login.signUpFailurePanel = Closed(window.transform, "SignUpFailure");

        login.loginButton = Button(login.loginPanel, login.OnLoginButton);
        // Tab moves between the login fields, Return presses the login button.
        login.usernameField = Panel<TMP_InputField>(login.loginPanel.transform, "Username");
        login.passwordField = Panel<TMP_InputField>(login.loginPanel.transform, "Password");
        var navigation = login.loginPanel.AddComponent<UIFormNavigation>();
        navigation.allFields = new List<Selectable> { login.usernameField, login.passwordField };
        navigation.confirmationButton = login.loginButton;
        Button(window.buttonsPanel, login.OnGuestLoginButton);
        // The login and sign-up buttons enter their tab's state too.
        EntersState(Button(window.buttonsPanel, window.ShowLogin), DORRATECState.LoginTab);
        EntersState(Button(window.buttonsPanel, window.ShowSignUp), DORRATECState.SignUpTab);
        Button(login.loginPanel, window.ShowForgotPassword);
        Button(login.forgotPasswordPanel, login.OnSendForgotPasswordButton);
        Button(login.inactiveAccountPanel, login.OnResendActivationButton);
        Button(login.signUpPanel, login.OnSignUpContinueButton);
        // The sign-up form's way back to the Log in tab (the tabs are hidden while it shows).
        EntersState(Button(login.signUpPanel, window.ShowLogin), DORRATECState.LoginTab);
        Button(login.registrationPanel, login.OnSignUpButton);
        // The company page: three required fields of one type.
        var registration = login.registrationManager = Panel<UIRegistrationManager>(login.registrationPanel.transform, "Registration");
        registration.companyNameRequiredField = Panel<UILoginRequiredField>(registration.transform, "INPF_CompanyNameField");
        registration.companyAddressRequiredField = Panel<UILoginRequiredField>(registration.transform, "INPF_CompanyAddressField");
        registration.copmanyPostcodeRequiredField = Panel<UILoginRequiredField>(registration.transform, "INPF_RegisterPostcodeField");
        foreach (var required in new[] { registration.companyNameRequiredField, registration.companyAddressRequiredField, registration.copmanyPostcodeRequiredField })
            required.errorText = Label(required, "Error");
        registration.locationInfo = Location(registration.transform);
        // Each field is the input under its required marker and keeps its text as editing ends;
        // the company types' list (blank first) has its own marker; opening the country list
        // fetches the countries. The two pages: the company's, whose confirm button checks it and
        // goes on, then the role's (one of a group).
        registration.companyNameField = RequiredInput(registration.companyNameRequiredField, registration.OnEndEditCompanyName);
        registration.companyAddressField = RequiredInput(registration.companyAddressRequiredField, registration.OnEndEditCompanyAddress);
        registration.companyPostcodeField = RequiredInput(registration.copmanyPostcodeRequiredField, registration.OnEndEditCompanyPostcode);
        registration.companyTypesDropdown = Panel<TMP_Dropdown>(registration.transform, "DRPDWN_CompanyType");
        registration.companyTypesDropdown.gameObject.AddComponent<UILoginRequiredField>().errorText = Label(registration.companyTypesDropdown, "Error");
        registration.companyTypesDropdown.onValueChanged.AddListener(registration.SetCompanyType);
        var countries = registration.locationInfo.countriesDropdownListToggle = Panel<Toggle>(registration.locationInfo.transform, "CountryList");
        countries.onValueChanged.AddListener(open => { if (open) registration.locationInfo.GetAllCountries(); });
        var pages = registration.indexController = Panel<UIRegistrationIndexController>(registration.transform, "Pages");
        pages.companyInfoPanel = Panel<RectTransform>(pages.transform, "CompanyInfo").gameObject;
        pages.rolePanel = Panel<RectTransform>(pages.transform, "Role").gameObject;
        Button(pages.companyInfoPanel, registration.ConfirmInformation);
        registration.roleToggleGroup = Panel<ToggleGroup>(pages.rolePanel.transform, "Roles");
        // A toggle per role, the one turned on giving the job title; the back button to the
        // company's page.
        foreach (var role in new[] { "Architect", "Interior Designer", "Contractor", "Facility Manager" })
        {
            var toggle = Panel<Toggle>(registration.roleToggleGroup.transform, role);
            toggle.group = registration.roleToggleGroup;
            toggle.onValueChanged.AddListener(on => { if (on) registration.SetJobTitle(role); });
        }
        Button(pages.rolePanel, pages.PreviousPage);
        pages.rolePanel.SetActive(false);
        // The language list under its button, closed; a row per language picks it.
        var language = Panel<UILoginLanguageSwitch>(login.transform, "LanguageSwitch");
        Button(language.gameObject, language.OnToggleDropdown);
        language.languageDropdown = Panel<RectTransform>(language.transform, "Languages").gameObject;
        foreach (var name in new[] { "English", "French" })
            Button(language.languageDropdown, () => language.OnLanguageSelect(name), name);
        language.dropdownArrowUp = Panel<RectTransform>(language.transform, "ArrowUp").gameObject;
        language.languageDropdown.SetActive(false);
        language.dropdownArrowUp.SetActive(false);
        // The window starts with the login form alone.
        foreach (var form in new[] { login.signUpPanel, login.forgotPasswordPanel, login.inactiveAccountPanel, login.registrationPanel })
            form.SetActive(false);
    }

    static UISpecSelectionManager SpecSelection(Transform canvas, DorratecApplication application)
    {
        var selection = Panel<UISpecSelectionManager>(canvas, "SpecSelection");
        ShowsIn(new[] { DORRATECState.SpecSelection }, selection);
        selection.dorratecApplication = application;
        selection.maxItemsPerPage = 10;
        selection.specListItemPrefab = Prefab<UISpecSelection>("SpecListItem");
        selection.projectListItemPrefab = Prefab<UIProjectSelection>("ProjectListItem");
        // The masters row's tooltip lists its rooms.
        selection.mastersListItemPrefab = Prefab<UIMastersSelection>("MastersListItem", typeof(UITooltipController));
        selection.projectTabPrefab = Prefab<UIProjectSelectionTab>("ProjectTab", typeof(Toggle));
        // A card's click opens its spec, project or masters; its options button shows the card's
        // options there. A project's tab closes with its button.
        var specCard = selection.specListItemPrefab.GetComponent<UISpecSelection>();
        var projectCard = selection.projectListItemPrefab.GetComponent<UIProjectSelection>();
        var mastersCard = selection.mastersListItemPrefab.GetComponent<UIMastersSelection>();
        var projectTab = selection.projectTabPrefab.GetComponent<UIProjectSelectionTab>();
        using (EngineHost.BeginPrefab())
        {
            Button(specCard.gameObject, specCard.OnSelected);
            specCard.editOptionsButton = Button(specCard.gameObject, specCard.OnEditOptionsButton).transform;
            Button(projectCard.gameObject, projectCard.OnSelected);
            projectCard.editOptionsButton = Button(projectCard.gameObject, projectCard.OnEditOptionsButton).transform;
            Button(mastersCard.gameObject, mastersCard.OnSelected);
            mastersCard.editOptionsButton = Button(mastersCard.gameObject, mastersCard.OnEditOptionsButton).transform;
            Button(projectTab.gameObject, projectTab.OnCloseButton);
        }
        // The specs list is the one shown first.
        selection.optionsToggleGroup = selection.gameObject.AddComponent<ToggleGroup>();
        selection.specsToggle = Panel<Toggle>(selection.transform, "SpecsToggle");
        selection.projectsToggle = Panel<Toggle>(selection.transform, "ProjectsToggle");
        selection.mastersToggle = Panel<Toggle>(selection.transform, "MastersToggle");
        selection.specsToggle.isOn = true;
        foreach (var toggle in new[] { selection.specsToggle, selection.projectsToggle, selection.mastersToggle })
            toggle.group = selection.optionsToggleGroup;

        selection.nextPageButton = Button(selection.gameObject, () => selection.OnNavigationButton(1), "NextPage");
        selection.previousPageButton = Button(selection.gameObject, () => selection.OnNavigationButton(-1), "PreviousPage");
        // A spec card's options, rename and delete, and their dialogues, each with its cancel, hidden
        // until they are asked for.
        selection.editSpecOptionsPanel = Options(selection, "EditSpecOptions");
        selection.editSpecNamePanel = Panel<RectTransform>(selection.transform, "EditSpecName").gameObject;
        selection.deleteSpecConfirmPanel = Panel<RectTransform>(selection.transform, "DeleteSpecConfirm").gameObject;
        selection.newSpecConfirmButton = Button(selection.gameObject, selection.OnCreateNewSpecButton);
        Option(selection.editSpecOptionsPanel, selection.OnEditNameButton);
        Option(selection.editSpecOptionsPanel, selection.OnDeleteButton);
        selection.editSpecConfirmButton = Button(selection.editSpecNamePanel, selection.OnEditNameConfirmButton);
        Button(selection.deleteSpecConfirmPanel, selection.OnDeleteConfirmButton);
        foreach (var dialogue in new[] { selection.editSpecNamePanel, selection.deleteSpecConfirmPanel })
        {
            Button(dialogue, () => dialogue.SetActive(false), "Cancel" + dialogue.name);
            dialogue.SetActive(false);
        }
        // The one masters tab: hidden until a masters opens, its toggle one of the list's options,
        // with its close button.
        selection.mastersTab = Panel<UIMastersSelectionTab>(selection.transform, "MastersTab");
        selection.mastersTab.toggle = selection.mastersTab.gameObject.AddComponent<Toggle>();
        selection.mastersTab.toggle.group = selection.optionsToggleGroup;
        selection.mastersTab.toggle.onValueChanged.AddListener(selection.mastersTab.OnSelected);
        Button(selection.mastersTab.gameObject, selection.mastersTab.OnCloseButton);
        selection.mastersTab.gameObject.SetActive(false);
        // The search runs as its field's editing ends and its cancel button clears it; the new and
        // edited names enable their confirm buttons; an option toggle turned on shows its list, a
        // project's tab turned on the project's specs.
        selection.searchField = Panel<TMP_InputField>(selection.transform, "Search");
        selection.searchField.onEndEdit.AddListener(selection.StartSearch);
        selection.cancelSearchButton = Button(selection.gameObject, selection.ClearSearch).gameObject;
        selection.newSpecNameField = Panel<TMP_InputField>(selection.transform, "NewSpecName");
        selection.newSpecNameField.onValueChanged.AddListener(selection.OnNewSpecNameEdit);
        selection.editSpecNameField = Panel<TMP_InputField>(selection.editSpecNamePanel.transform, "SpecName");
        selection.editSpecNameField.onValueChanged.AddListener(selection.OnSpecNameEdit);
        foreach (var toggle in new[] { selection.specsToggle, selection.projectsToggle, selection.mastersToggle })
            toggle.onValueChanged.AddListener(on => { if (on) selection.ClearSearch(); });
        projectTab.GetComponent<Toggle>().onValueChanged.AddListener(projectTab.OnSelected);
        // The masters' copy-to-project list: a hidden row the projects found are copied from, whose
        // click copies the masters there and closes the list; the search runs as its field's
        // editing ends; its close button.
        var copy = Panel<UICopyToProjectOptions>(selection.transform, "CopyToProject");
        copy.CopyToProjectSelectionPrefab = Panel<UICopyToProjectSelection>(Panel<RectTransform>(copy.transform, "Projects"), "ProjectRow");
        var row = copy.CopyToProjectSelectionPrefab.gameObject.AddComponent<Button>();
        row.onClick.AddListener(copy.CopyToProjectSelectionPrefab.OnClick);
        row.onClick.AddListener(() => copy.gameObject.SetActive(false));
        copy.CopyToProjectSelectionPrefab.gameObject.SetActive(false);
        copy.SearchField = Panel<TMP_InputField>(copy.transform, "Search");
        copy.SearchField.onEndEdit.AddListener(_ => copy.SearchProjects());
        Button(copy.gameObject, () => copy.gameObject.SetActive(false), "CloseCopyToProject");
        copy.gameObject.SetActive(false);
        // The project and masters cards' options (their Edit comes with the wizards): delete; the
        // masters' also duplicate, copy to a new project, or open the copy-to-project list.
        selection.editProjectOptionsPanel = Options(selection, "EditProjectOptions");
        Option(selection.editProjectOptionsPanel, selection.OnDeleteButton);
        selection.editMastersOptionsPannel = Options(selection, "EditMastersOptions");
        Option(selection.editMastersOptionsPannel, selection.OnDuplicateMastersButton);
        Option(selection.editMastersOptionsPannel, selection.CopyMastersToNewProject);
        Option(selection.editMastersOptionsPannel, () => copy.gameObject.SetActive(true), "CopyToProject");
        Option(selection.editMastersOptionsPannel, selection.OnDeleteButton);
        // My Space: a new spec from a floor plan.
        EntersState(Panel<Button>(selection.transform, "MySpace"), DORRATECState.CreateMySpace);
        selection.gameObject.SetActive(false);
        return selection;
    }

    // A card's options: a box (the first child, which the list puts at the card's options button)
    // over a background whose click closes them with nothing chosen; hidden until shown.
    static GameObject Options(UISpecSelectionManager selection, string name)
    {
        var options = Panel<RectTransform>(selection.transform, name).gameObject;
        Panel<RectTransform>(options.transform, "Box");
        Button(options, () => { selection.ShowNoOptions(); options.SetActive(false); }, "ShowNoOptions");
        options.SetActive(false);
        return options;
    }

    // An option in the box: its handler, then the options close.
    static void Option(GameObject options, UnityAction onClick, string name = null) =>
        Button(options.transform.GetChild(0).gameObject, onClick, name).onClick.AddListener(() => options.SetActive(false));

    // The room editing screen: the toolbar the loading screen hides, and the panels that fill
    // while it shows (their lists need them active).
    static (MainScreenController toolbar, ImageGallery gallery, UIBrochureDownloadManager brochure) RoomPanels(Transform canvas, UIManager uiManager, MaterialTileObject floorTile)
    {
        var toolbar = Panel<MainScreenController>(canvas, "PNL_Main");
        uiManager.mainUIInterface = toolbar.gameObject;
        // Save effects of one type: the spec's save and the lost connection's warning.
        toolbar.specSaveEffects = Panel<UISaveEffects>(toolbar.transform, "SpecSaveEffects");
        uiManager.noConnectionWarning = Panel<UISaveEffects>(uiManager.transform, "NoConnectionWarning");
        // Each tints its own button's image, which is not pressable while it plays.
        foreach (var effects in new[] { toolbar.specSaveEffects, uiManager.noConnectionWarning })
            effects.saveImage = Panel<Button>(effects.transform, "SaveButton").gameObject.AddComponent<Image>();
        // The toolbar's connection indicator: its icon while connected and its icon while not,
        // each with the connection's quality as its tooltip.
        uiManager.connectionOnImages = new List<GameObject> { Panel<Image>(toolbar.transform, "ConnectionOn").gameObject };
        uiManager.connectionOffImages = new List<GameObject> { Panel<Image>(toolbar.transform, "ConnectionOff").gameObject };
        uiManager.connectionTooltips = new List<UITooltipController> { uiManager.connectionOnImages[0].AddComponent<UITooltipController>(),
            uiManager.connectionOffImages[0].AddComponent<UITooltipController>() };
        foreach (UnityAction onClick in new UnityAction[] { toolbar.OnDashboardButtonPressed, toolbar.OnSaveSpecRemotelyButtonPressed,
            toolbar.OnSaveAndExitButtonPressed, toolbar.OnSyncSpecDORRATECConfigButtonPressed, toolbar.OnUndoButtonPressed,
            toolbar.OnRedoButtonPressed, toolbar.OnEraseButtonPressed, toolbar.OnTakeScreenshotButtonPressed,
            toolbar.OnTakeScreenshotButtonPressedHD, toolbar.FullRoomCapture, toolbar.OnExitButtonPressed })
            Button(toolbar.gameObject, onClick);
        // The check for a newer copy of the spec's room on the server.
        Button(toolbar.gameObject, uiManager.CheckForSyncUpdates);
        // The left menu and the button that slides it, which takes its Button from its own object.
        toolbar.leftMenu = Panel<RectTransform>(canvas, "LeftMenu");
        // It starts shown, its edge in from the screen's left (a positive x is the shown menu).
        toolbar.leftMenu.anchoredPosition = new Vector2(200, 0);
        toolbar.buttonShowHideMenu = Button(toolbar.gameObject, toolbar.OnShowHideLeftMenuButtonPressed).gameObject.AddComponent<UIButtonShowHideMenu>();
        // The first-person button shows the headset's picture and tooltip when one is connected.
        var vrButton = Button(toolbar.gameObject, toolbar.OnVRModeButtonPressed).gameObject;
        vrButton.AddComponent<Image>();
        var vrImage = vrButton.AddComponent<UIVRButtonImageController>();
        vrImage.tooltipController = vrButton.AddComponent<UITooltipController>();
        vrImage.vrTooltipText = "VR Mode";
        vrImage.fpvTooltipText = "First Person View";
        // The capture button opens and closes the list of captures (standard, 4K, 360°), which
        // closes as one is taken.
        var capture = Panel<UIScreenCaptureController>(toolbar.transform, "ScreenCapture");
        Button(capture.gameObject, capture.ShowCaptureDropdown);
        capture.captureDropdown = Panel<RectTransform>(capture.transform, "CaptureDropdown").gameObject;
        foreach (var name in new[] { "OnTakeScreenshotButtonPressed", "OnTakeScreenshotButtonPressedHD", "FullRoomCapture" })
        {
            var option = Named<Button>(toolbar, name);
            option.transform.SetParent(capture.captureDropdown.transform, false);
            option.onClick.AddListener(capture.HideCaptureDropdown);
        }
        // The toolbar and the left menu are hidden while the 2D view's screenshot is taken.
        foreach (var hidden in new Component[] { toolbar, toolbar.leftMenu })
            hidden.gameObject.AddComponent<HideOnScreenshot>().canvas = hidden.GetComponent<CanvasGroup>();
        // The view buttons, 2D plan and 3D perspective, each a background with its icon.
        var views = uiManager.editViews = Panel<UIViews>(uiManager.transform, "Views");
        views.orthoViewBG = Button(views.gameObject, views.SetOrthoView).gameObject.AddComponent<Image>();
        views.orthoViewIcon = Panel<Image>(views.orthoViewBG.transform, "Icon");
        views.perspViewBG = Button(views.gameObject, views.SetPerspView).gameObject.AddComponent<Image>();
        views.perspViewIcon = Panel<Image>(views.perspViewBG.transform, "Icon");
        // The button that switches from either to the other.
        Button(views.gameObject, views.ToggleViews);
        // The pop-up that asks before a job goes on: continue and cancel; closed until code opens it.
        var warning = uiManager.warningPopUp = Panel<UIWarningWindow>(uiManager.transform, "WarningPopUp");
        Button(warning.gameObject, warning.OnContinueButtonClicked);
        warning.CancelButton = Button(warning.gameObject, warning.OnCancelButtonClicked);
        warning.gameObject.SetActive(false);

        var mySpec = uiManager.uiMySpecManager = Panel<UIMySpecManager>(canvas, "MySpec");
        // A drawing card's tooltip tells what the drawing still needs.
        mySpec.prefabUISpecDrawing = Prefab<UISpecDrawingController>("SpecDrawing", typeof(UITooltipController));
        mySpec.prefabUIContainerSpecProduct = Prefab<UISpecProductsContainer>("SpecProductsContainer");
        mySpec.prefabUISpecProduct = Prefab<UISpecProductController>("SpecProduct");
        mySpec.prefabUIProductDivider = Prefab<RectTransform>("ProductDivider");
        // The drawing cards' list ends with the button that starts a new drawing.
        mySpec.contentSpecDrawing = Panel<RectTransform>(mySpec.transform, "Drawings");
        mySpec.addDrawingBtn = Panel<UISpecDrawingAdd>(mySpec.contentSpecDrawing, "AddDrawing");
        mySpec.addDrawingBtn.AddDrawingButton = Button(mySpec.addDrawingBtn.gameObject, mySpec.addDrawingBtn.NewDrawing);
        // A drawing card: its click picks the drawing up to place it; its edit and delete buttons,
        // the cart's add and remove under their holder, and its product pages' arrows (the right
        // one of four products, beside the cart buttons, and of five). A product's click opens
        // its card.
        var drawingCard = mySpec.prefabUISpecDrawing.GetComponent<UISpecDrawingController>();
        mySpec.prefabUISpecDrawing.AddComponent<Button>().onClick.AddListener(drawingCard.OnClicked);
        using (EngineHost.BeginPrefab())
        {
            drawingCard.editDrawingButton = Button(drawingCard.gameObject, drawingCard.EditDrawingButton);
            drawingCard.deleteDrawingButton = Button(drawingCard.gameObject, drawingCard.DeleteDrawingButton);
            drawingCard.cartButtonsHolder = Panel<RectTransform>(drawingCard.transform, "CartButtons").gameObject;
            drawingCard.addToCartButton = Panel<Button>(drawingCard.cartButtonsHolder.transform, "AddToCart");
            UnityEditor.Events.UnityEventTools.AddBoolPersistentListener(drawingCard.addToCartButton.onClick, drawingCard.OnAddToCartButton, true);
            drawingCard.removeFromCartButton = Panel<Button>(drawingCard.cartButtonsHolder.transform, "RemoveFromCart");
            UnityEditor.Events.UnityEventTools.AddBoolPersistentListener(drawingCard.removeFromCartButton.onClick, drawingCard.OnAddToCartButton, false);
            drawingCard.LeftArrow = Button(drawingCard.gameObject, drawingCard.PreviousPage, "LeftArrow");
            drawingCard.FourSlotRightArrow = Button(drawingCard.gameObject, drawingCard.NextPage, "FourSlotRightArrow");
            drawingCard.FiveSlotRightArrow = Button(drawingCard.gameObject, drawingCard.NextPage, "FiveSlotRightArrow");
        }
        // Its name underlines while the pointer is over it.
        var specProduct = mySpec.prefabUISpecProduct.GetComponent<UISpecProductController>();
        mySpec.prefabUISpecProduct.AddComponent<Button>().onClick.AddListener(specProduct.SpecProductSelected);
        using (EngineHost.BeginPrefab())
            Hover(specProduct.gameObject, specProduct.SpecProductNameUnderlineAsHovered);

        // Two cards of one type: the catalogue product's and the generic product's.
        uiManager.uiSpecProductDetailManager = ProductDetail(canvas, "SpecProductDetail");
        uiManager.uiOfflineProductDetailManager = ProductDetail(canvas, "OfflineProductDetail");
        // The settings menu hides its own parent once it is filled.
        var settings = uiManager.settingsMenu = Panel<UISettingsManager>(Panel<RectTransform>(canvas, "SettingsMenu"), "Settings");
        // Its choices come in pairs of toggles, one on in each pair (the first at first); each
        // pair's first toggle, the tutorial toggle and the resolution list save the choice as it
        // changes. The resolutions are the inspector's list.
        settings.resolutionList = new List<Vector2Int> { new Vector2Int(1280, 720), new Vector2Int(1600, 900), new Vector2Int(1920, 1080), new Vector2Int(2560, 1440) };
        settings.recommendedResolutionIndex = 2;
        settings.remoteControlPanel = Panel<CanvasGroup>(canvas, "RemoteControl").gameObject;
        settings.remoteShowToggle = TogglePair(settings, "RemoteShow", "RemoteHide", out settings.remoteHideToggle, settings.OnToggleRemoteControl);
        settings.metricToggle = TogglePair(settings, "Metric", "Imperial", out settings.imperialToggle, settings.OnToggleMetricSystem);
        settings.englishToggle = TogglePair(settings, "English", "French", out settings.frenchToggle, settings.OnToggleEnglishLanguage);
        settings.fullscreenToggle = TogglePair(settings, "Fullscreen", "Windowed", out settings.windowedToggle, settings.OnToggleFullscreen);
        settings.tutorialShowToggle = Panel<Toggle>(settings.transform, "TutorialShow");
        settings.tutorialShowToggle.isOn = true;
        settings.tutorialShowToggle.onValueChanged.AddListener(settings.OnToggleTutorialOnStartup);
        settings.resolutionDropdown = Panel<TMP_Dropdown>(settings.transform, "Resolution");
        settings.resolutionDropdown.onValueChanged.AddListener(settings.OnSelectScreenResolution);
        // The settings button opens and closes it, beside the quit button in every state (its
        // start-tutorial button is locked on the login screen and the spec list). Its start-tutorial
        // button (with the tooltip saying why it is locked) and the maker's link.
        var settingsMenu = settings.transform.parent.gameObject;
        Button(uiManager.gameObject, () => settingsMenu.SetActive(!settingsMenu.activeSelf), "SettingsButton");
        settings.startTutorialButton = Button(settings.gameObject, settings.OnStartTutorialButton);
        settings.startTutorialButtonTooltip = settings.startTutorialButton.gameObject.AddComponent<UITooltipController>();
        Button(settings.gameObject, settings.OnDORRATECLinkButton);
        // The profile: the photo on the menu's button and in the panel; the change of password,
        // whose fields start masked and are checked as their editing ends.
        var user = uiManager.userSettingsManager = Panel<UIUserSettingsManager>(canvas, "UserSettings");
        user.userImages = new[] { Panel<RawImage>(toolbar.transform, "UserButtonPhoto"), Panel<RawImage>(user.transform, "UserPhoto") };
        var changePassword = user.closeChangePasswordPanel = Panel<RectTransform>(user.transform, "ChangePassword").gameObject;
        user.currentPasswordField = Panel<TMP_InputField>(changePassword.transform, "CurrentPassword");
        user.currentPasswordField.onEndEdit.AddListener(user.OnCurrentPasswordEdit);
        user.newPasswordField = Panel<TMP_InputField>(changePassword.transform, "NewPassword");
        user.newPasswordField.onEndEdit.AddListener(user.OnNewPasswordEdit);
        user.confirmPasswordField = Panel<TMP_InputField>(changePassword.transform, "ConfirmPassword");
        user.confirmPasswordField.onEndEdit.AddListener(user.OnConfirmPasswordEdit);
        user.currentPasswordField.contentType = user.newPasswordField.contentType = user.confirmPasswordField.contentType = TMP_InputField.ContentType.Password;
        Button(changePassword, user.OnSaveNewPasswordButton);
        // The profile's button opens the form; its close button, and by each field (current, new,
        // confirmation) a button showing or hiding the password typed.
        Button(user.gameObject, () => changePassword.SetActive(true), "ChangePasswordButton");
        Button(changePassword, user.OnCloseChangePassword);
        foreach (int field in new[] { 0, 1, 2 })
            Button(changePassword, () => user.OnShowPasswordToggle(field), "OnShowPasswordToggle");
        changePassword.SetActive(false);
        uiManager.loadingScreenController = Panel<LoadingScreenController>(canvas, "LoadingScreen");
        // Its hints: the first as it shows, then one after another every 2 s.
        Set(uiManager.loadingScreenController, "loadingText", new List<string> { "Loading...", "Tip: Open the 2D view to change the room's walls, doors and windows",
            "Tip: Search the catalogue by product number, series name or category", "Tip: Your screenshots are kept in the spec's gallery" });
        Set(uiManager.loadingScreenController, "loadingScreenText", Label(uiManager.loadingScreenController, "Hint"));
        uiManager.loadingScreenController.gameObject.SetActive(false);

        var tabs = uiManager.uiTabsMaterialManager = Panel<UITabsMaterialManager>(canvas, "TabsMaterial");
        // Its chosen tab's title in the palette's primary colour, the other's in its disabled text colour.
        (tabs.TabActive, tabs.TabInactive) = (Palette("primary", "main"), Palette("text", "disabled"));
        tabs.panelTitle = Label(tabs, "Title");
        tabs.productTile = Label(tabs, "ProductTile");
        tabs.productInfo = Label(tabs, "ProductInfo");
        tabs.materialTiles = new List<MaterialTileObject> { floorTile, WallTile() };
        // No surface picked yet.
        tabs.currentSurface = None<RoomSurface>();
        // Its two tabs, tiles and paints, each with its title, underline and panel.
        tabs.matTabs = new List<UITabMaterialsController>();
        foreach (var type in new[] { UITabMaterialsController.TabMatType.Tile, UITabMaterialsController.TabMatType.Paint })
        {
            var tab = Panel<UITabMaterialsController>(tabs.transform, type + "Tab");
            tab.tabButton = Button(tab.gameObject, tab.TabClicked);
            tab.tabMatInfo = new UITabMaterialsController.TabMatInfo
            {
                panelTitle = type.ToString().ToUpper(), tabMatType = type, tabTitle = Panel<TextMeshProUGUI>(tab.transform, "Title"),
                bottomBar = Panel<RectTransform>(tab.transform, "Underline").gameObject, tabPanel = Panel<RectTransform>(tabs.transform, type + "Panel").gameObject,
            };
            tabs.matTabs.Add(tab);
        }
        tabs.prefabPaintsTile = Prefab<UIPaintSelector>("PaintTile", typeof(Image));
        // A material tile's or a palette tile's click finishes the surface with it.
        tabs.prefabMaterialTile = Prefab<UITileSelector>("MaterialTile", typeof(Image));
        tabs.prefabMaterialTile.AddComponent<Button>().onClick.AddListener(tabs.prefabMaterialTile.GetComponent<UITileSelector>().SelectedTile);
        // The tiles' type filter: all types, or one.
        var materialTypes = Panel<RectTransform>(tabs.matTabs[0].tabMatInfo.tabPanel.transform, "MaterialTypes").gameObject;
        Button(materialTypes, tabs.ShowAllMaterialTypes);
        foreach (MaterialTypes type in Enum.GetValues(typeof(MaterialTypes)))
            Button(materialTypes, () => tabs.FilterOutByMaterialType((int)type), type.ToString());
        // The palette's tabs: white, gray, red, yellow, green, blue; each shows its colours.
        var palette = tabs.paintColourPaletteManager = Panel<UIPaintColourPaletteManager>(tabs.transform, "PaintColourPalette");
        palette.paintTilePrefab = Prefab<UIPaintSelector>("PaletteTile", typeof(Image));
        palette.paintTilePrefab.AddComponent<Button>().onClick.AddListener(palette.paintTilePrefab.GetComponent<UIPaintSelector>().SelectedTile);
        palette.tabsColours = new List<Image>();
        palette.tabs = new List<Button>();
        // The palette's own colour: a hex value typed in colours its swatch, a tile of the palette.
        var hex = Panel<UIHexValueColor>(palette.transform, "HexColour");
        hex.iField = Panel<TMP_InputField>(hex.transform, "Hex");
        hex.iField.onValueChanged.AddListener(_ => hex.HexDisplay());
        hex.paintSelector = Panel<UIPaintSelector>(hex.transform, "Swatch");
        hex.outputDisplay = hex.paintSelector.gameObject.AddComponent<Image>();
        hex.paintSelector.gameObject.AddComponent<Button>().onClick.AddListener(hex.paintSelector.SelectedTile);
        // The swatch starts as an empty field shows it: grey, not pressable.
        hex.outputDisplay.color = new Color(.5f, .5f, .5f);
        hex.paintSelector.GetComponent<Button>().interactable = false;
        foreach (var colour in new[] { "White", "Gray", "Red", "Yellow", "Green", "Blue" })
        {
            int index = palette.tabs.Count;
            palette.tabs.Add(Button(palette.gameObject, () => palette.OnColourTabPress(index), colour + "Tab"));
            palette.tabsColours.Add(palette.tabs[index].gameObject.AddComponent<Image>());
        }

        // The wall options' three tabs, each a button that brings its panel forward (the finish
        // tab's is locked for floors and ceilings).
        var wallOptions = uiManager.uITabWallOptionsManager = Panel<UITabWallOptionsManager>(canvas, "WallOptions");
        wallOptions.FinishTab = Panel<UITabWallOptionsController>(wallOptions.transform, "FinishTab");
        wallOptions.DivisionsTab = Panel<UITabWallOptionsController>(wallOptions.transform, "DivisionsTab");
        wallOptions.TrimTab = Panel<UITabWallOptionsController>(wallOptions.transform, "TrimTab");
        wallOptions.tabsList = new List<UIUnderlineTabController> { wallOptions.FinishTab, wallOptions.DivisionsTab, wallOptions.TrimTab };
        foreach (var tab in wallOptions.tabsList)
        {
            tab.tabManager = wallOptions;
            tab.gameObject.AddComponent<Button>().onClick.AddListener(tab.ClickTab);
        }
        wallOptions.FinishTabButton = wallOptions.FinishTab.GetComponent<Button>();
        // The divisions tab's panel is the wall division editor, which the 2D editor's wall options
        // open too.
        wallOptions.DivisionsTab.tabContentPanel = canvas.gameObject.GetComponentInChildren<UIWallDivisionEditor>(true).gameObject;
        wallOptions.DivisionsTab.tabContentPanel.transform.SetParent(wallOptions.transform, false);
        // The catalogue: its result card's two tabs and nothing to replace yet, the filters' two.
        var catalogue = uiManager.uiProductCatalogManager = Panel<UIProductCatalogManager>(canvas, "ProductCatalog");
        // The results: a fixed pool of cards (each its own tooltip, clicked to show its series)
        // and the page buttons.
        var results = catalogue.SearchResultsController = Panel<UISearchResultsController>(catalogue.transform, "SearchResults");
        catalogue.SearchResultsCardContainer = Panel<RectTransform>(results.transform, "Cards").gameObject;
        for (int i = 0; i < 4; i++)
        {
            var card = Panel<UISearchResultCard>(catalogue.SearchResultsCardContainer.transform, "Card" + i);
            card.gameObject.AddComponent<UITooltipController>();
            Button(card.gameObject, card.OnCardClicked);
        }
        results.BtnFirstPage = Button(results.gameObject, results.FirstPage);
        results.BtnPreviousPage = Button(results.gameObject, results.PreviousPage);
        results.BtnNextPage = Button(results.gameObject, results.NextPage);
        results.BtnFinalPage = Button(results.gameObject, results.FinalPage);
        catalogue.SearchExceptionReporterTitle = Label(catalogue, "SearchExceptionTitle");
        catalogue.SearchExceptionReporterDetails = Label(catalogue, "SearchExceptionDetails");
        catalogue.SearchExceptionReporterDetailsParams = catalogue.SearchExceptionReporterDetails.gameObject.AddComponent<LocalizationParamsManager>();
        var loading = catalogue.ProductSearchLoadingController = Panel<UIProductSearchLoadingController>(catalogue.transform, "SearchLoading");
        var log = Label(loading, "Log");
        Set(loading, "localizeLog", log);
        Set(loading, "paramsManagerLog", log.gameObject.AddComponent<LocalizationParamsManager>());
        var result = catalogue.productSearchResultDisplay = Panel<UIRightProductResultDisplay>(catalogue.transform, "ProductResult");
        result.featuresTab = Panel<UiTabsSeriesAttributeController>(result.transform, "FeaturesTab");
        result.optionsTab = Panel<UiTabsSeriesAttributeController>(result.transform, "OptionsTab");
        // Each tab's panel, bar, name and button; the tabs' manager brings the clicked one forward.
        var seriesTabs = Panel<UITabsSeriesAttributeControllerManager>(result.transform, "SeriesTabs");
        foreach (var tab in new[] { result.featuresTab, result.optionsTab })
        {
            tab.uiTabsSearchResultManager = seriesTabs;
            tab.tabInfo = new UiTabsSeriesAttributeController.TabInfo
            {
                tabPannel = Panel<RectTransform>(result.transform, tab.name + "Panel"), activeBar = Panel<RectTransform>(tab.transform, "ActiveBar").gameObject,
                tabName = Panel<TextMeshProUGUI>(tab.transform, "Name"), btn = Button(tab.gameObject, tab.TabClicked), ActiveColor = Palette("primary", "main"),
            };
        }
        seriesTabs.activeBars = new[] { result.featuresTab.tabInfo.activeBar, result.optionsTab.tabInfo.activeBar };
        seriesTabs.TabNames = new[] { result.featuresTab.tabInfo.tabName, result.optionsTab.tabInfo.tabName };
        seriesTabs.buttons = new[] { result.featuresTab.tabInfo.btn, result.optionsTab.tabInfo.btn };
        result.productToReplace = None<UIProductEditorController>();
        // Its add buttons, each in its navigation (both under one parent, the state's one in
        // front): to the drawing being edited, or to a new drawing from the room.
        var navigation = Panel<RectTransform>(result.transform, "Navigation");
        result.DrawingEditorNavigationOptions = Panel<RectTransform>(navigation, "DrawingEditorNavigation");
        result.AddToDrawing = Button(result.DrawingEditorNavigationOptions.gameObject, result.AddProductToDrawing);
        result.RoomEditorNavigationOptions = Panel<RectTransform>(navigation, "RoomEditorNavigation");
        result.AddToNewDrawing = Button(result.RoomEditorNavigationOptions.gameObject, result.CreateNewDrawing);
        result.productDetailManager = ProductDetail(result.transform, "ProductDetail");
        var filters = catalogue.SearchFilterOptions = Panel<UIFilterOptionManager>(catalogue.transform, "SearchFilters");
        filters.brandFilter = Panel<UIFilterOption>(filters.transform, "BrandFilter");
        filters.attributeFilter = Panel<UIFilterOption>(filters.transform, "AttributeFilter");
        // Each group's first option: a toggle with its label on it (the options cloned from it
        // take their label from their children), whose change sets its group's filter with the
        // toggle itself (each clone with its own); the attribute group is a hidden template.
        foreach (var filter in new[] { filters.brandFilter, filters.attributeFilter })
        {
            filter.firstFilter = Panel<Toggle>(filter.transform, "FirstFilter");
            filter.firstFilterLabel = Panel<TextMeshProUGUI>(filter.firstFilter.transform, "Label");
            UnityEditor.Events.UnityEventTools.AddObjectPersistentListener<Toggle>(filter.firstFilter.onValueChanged, filter.SetFilter, filter.firstFilter);
        }
        filters.attributeFilter.gameObject.SetActive(false);
        // Its reset button: the search again with the default filter alone.
        Button(filters.gameObject, filters.ResetFiltersToDefault);
        // The generic products: a card per placeholder model (a click places it, its info button
        // opens its card), a tab per type.
        var offline = Panel<UIOfflineProductManager>(canvas, "OfflineProducts");
        offline.prefabProductCard = Prefab<UIProductDataController>("OfflineProductCard", typeof(UIOfflineProductsContainer));
        var offlineCard = offline.prefabProductCard.GetComponent<UIProductDataController>();
        offline.prefabProductCard.AddComponent<Button>().onClick.AddListener(offlineCard.GetComponent<UIOfflineProductsContainer>().SelectedDrawingProductsContainer);
        // The card's name underlines while the pointer is over its info button.
        using (EngineHost.BeginPrefab())
            Hover(Button(offlineCard.gameObject, offlineCard.OfflineProductSelected).gameObject, offlineCard.OfflineProductNameUnderlineAsHovered);
        offline.offlineProducts = new List<GameObject>();
        foreach (var (name, type) in new[] { ("Generic Counter", GenericType.COUNTERS), ("Generic Corner Counter", GenericType.COUNTERS),
            ("Generic Mirror", GenericType.DECOR), ("Generic Bench", GenericType.MISC), ("Generic Fume Hood", GenericType.LAB), ("Generic Fridge", GenericType.KITCHEN) })
        {
            var model = Prefab<ProductObject>(name, typeof(BoxCollider), typeof(UIOfflineProductImage), typeof(GenericProductType));
            model.GetComponent<ProductObject>().product = new TaltaTia.Remote.Types.ProductResult { name = name };
            model.GetComponent<GenericProductType>().type = type;
            offline.offlineProducts.Add(model);
        }
        offline.typeTabs = new List<UIGenericProductTypeTab>();
        foreach (GenericType type in Enum.GetValues(typeof(GenericType)))
        {
            var tab = Panel<UIGenericProductTypeTab>(offline.transform, type + "Tab");
            tab.type = type;
            Button(tab.gameObject, tab.OnTabSelected);
            offline.typeTabs.Add(tab);
        }
        var roomTemplates = uiManager.uIRoomTemplatesManager = Panel<UIRoomTemplatesManager>(canvas, "RoomTemplates");
        roomTemplates.roomTemplateUIPrefab = Prefab<UIRoomTemplate>("RoomTemplateCard");
        // A card's click loads its room; its edit and delete buttons. The new room's button.
        var roomCard = roomTemplates.roomTemplateUIPrefab.GetComponent<UIRoomTemplate>();
        roomTemplates.roomTemplateUIPrefab.AddComponent<Button>().onClick.AddListener(roomCard.RoomTemplateSelected);
        using (EngineHost.BeginPrefab())
        {
            Button(roomCard.gameObject, roomCard.EditRoom);
            roomCard.deleteButton = Button(roomCard.gameObject, roomCard.OnDeleteButton).gameObject;
        }
        Button(roomTemplates.gameObject, roomTemplates.OnCreateNewRoomButton);
        // The panel offering to upload the rooms saved as templates, and its button.
        uiManager.roomTemplateSyncPanel = Panel<RectTransform>(uiManager.transform, "RoomTemplateSync").gameObject;
        Button(uiManager.roomTemplateSyncPanel, uiManager.SaveRoomTemplatesRemotely);
        var categories = Panel<UICategoryBrowseManager>(canvas, "CategoryBrowse");
        categories.Category = Prefab<UICategoryController>("Category");
        categories.ProductType = Prefab<UICategoryProductTypeController>("ProductType");
        // A category's tab opens its product types; a type's tile searches its products.
        using (EngineHost.BeginPrefab())
        {
            Button(categories.Category, categories.Category.GetComponent<UICategoryController>().OnTabClicked);
            Button(categories.ProductType, categories.ProductType.GetComponent<UICategoryProductTypeController>().SearchProductType);
        }
        categories.ProductTypesContainer = Prefab<RectTransform>("ProductTypesContainer");
        var gallery = Panel<ImageGallery>(canvas, "Gallery");
        gallery.GalleryImagePrefab = Prefab<UIGalleryImage>("GalleryImage", typeof(UITooltipController));
        // The tiles' grid.
        gallery.GalleryImagesContainer = Panel<GridLayoutGroup>(gallery.transform, "Images");
        // A tile's toggle selects it for download or delete.
        var tile = gallery.GalleryImagePrefab.GetComponent<UIGalleryImage>();
        tile.toggle = PrefabChild<Toggle>(tile.gameObject, "Select");
        tile.toggle.onValueChanged.AddListener(tile.OnSelect);
        // A tile's click shows its picture large.
        gallery.GalleryImagePrefab.AddComponent<Button>().onClick.AddListener(tile.PreviewThisImage);
        gallery.selectionText = Label(gallery, "Selection");
        gallery.selectionTextParams = gallery.selectionText.gameObject.AddComponent<LocalizationParamsManager>();
        // Select all and download the selected; the selection's bar, to deselect all or delete
        // them, and the delete's confirmation.
        Button(gallery.gameObject, gallery.OnSelectAll);
        gallery.downloadButton = Button(gallery.gameObject, gallery.OnDownload);
        gallery.selectionPanel = Panel<RectTransform>(gallery.transform, "SelectionBar").gameObject;
        Button(gallery.selectionPanel, gallery.OnDeselectAll);
        Button(gallery.selectionPanel, gallery.OnDelete);
        gallery.deleteConfirmPanel = Panel<RectTransform>(gallery.transform, "DeleteConfirm").gameObject;
        Button(gallery.deleteConfirmPanel, gallery.OnDeleteConfirm);
        // Closed, as the download, until pictures are selected; the preview until a tile is clicked.
        gallery.selectionPanel.SetActive(false);
        gallery.deleteConfirmPanel.SetActive(false);
        gallery.downloadButton.interactable = false;
        gallery.PreviewImagePanel = Closed(gallery.transform, "PreviewImagePanel").GetComponent<RectTransform>();
        var mounting = Panel<UIMountingController>(canvas, "Mounting");
        mounting.mountPointUI = MountPoint("MountPoint");
        mounting.mountPointUiADA = MountPoint("MountPointADA");
        mounting.mountBarUI = Prefab<RectTransform>("MountBar");
        mounting.mountPointDraggablePrefab = Prefab<RectTransform>("MountPointDraggable");
        var search = Panel<UIProductSearch>(canvas, "ProductSearch");
        search.searchFilterPrefab = Prefab<UISearchFilter>("SearchFilter");
        // A filter's chip takes it off the search; the catalogue's filters button shows the
        // filters.
        using (EngineHost.BeginPrefab())
            Button(search.searchFilterPrefab, search.searchFilterPrefab.GetComponent<UISearchFilter>().RemoveFilter);
        catalogue.FiltersButton = Button(catalogue.gameObject, search.ToggleSearchFilterPannel);
        search.searchBarPlaceholderLocalize = Label(search, "SearchPlaceholder");
        // The chips' row, its own (the rule would hand it the wall division editor's).
        search.searchFiltersLayoutGroup = Panel<ContentSizeFitter>(search.transform, "Filters");
        // Its Awake takes the header's layout element from its own object. The bar searches as its
        // text changes; the type list (product number, series name, category) sets the search's
        // type. The icons of the screens that say why nothing was found.
        search.gameObject.AddComponent<LayoutElement>();
        search.inpfSearchBarContents = Panel<TMP_InputField>(search.transform, "SearchBar");
        search.inpfSearchBarContents.onValueChanged.AddListener(search.SearchBarInputChanged);
        // Its close button brings the category browser and the type list back.
        Button(search.inpfSearchBarContents.gameObject, search.DisplayCategoryBrowser);
        var searchType = Panel<UISearchTypeDropdown>(search.transform, "SearchType");
        search.tmpSearchTypeDropdown = searchType.gameObject;
        searchType.productSearch = search;
        searchType.dropdownLabel = Label(searchType, "Label");
        searchType.dropdownPanel = Panel<RectTransform>(searchType.transform, "Items").gameObject;
        searchType.itemLabels = new List<Localize>();
        searchType.itemCheckmarks = new List<GameObject>();
        foreach (var type in new[] { "Product Number", "Series Name", "Product Category" })
        {
            int index = searchType.itemLabels.Count;
            var item = Button(searchType.dropdownPanel, () => searchType.SetSearchType(index), type);
            searchType.itemLabels.Add(Label(item, "Label"));
            searchType.itemLabels[index].Term = type;
            searchType.itemCheckmarks.Add(Panel<Image>(item.transform, "Checkmark").gameObject);
        }
        Button(searchType.gameObject, searchType.ToggleDropdown);
        searchType.dropdownPanel.SetActive(false);
        search.statusSprites = new List<UIProductSearch.SpriteStatus>();
        foreach (var status in new[] { "nocategory", "missingcategory", "nonet", "complete" })
            search.statusSprites.Add(new UIProductSearch.SpriteStatus { status = status });
        // The series' options: a row of two columns of attributes; the manager's own button, and
        // the one that clears the choices.
        var options = Panel<UISearchResultOptionsManager>(canvas, "SearchResultOptions");
        // An attribute's answers in a column that fits them.
        options.OptionPrefab = Prefab<UIOptionController>("Option", typeof(VerticalLayoutGroup), typeof(ContentSizeFitter));
        var optionRow = options.OptionPrefab.GetComponent<UIOptionController>();
        (optionRow.VLGroup, optionRow.contentSizeFitter) = (optionRow.GetComponent<VerticalLayoutGroup>(), optionRow.GetComponent<ContentSizeFitter>());
        // An attribute's first answer, not chosen: its chosen mark is hidden.
        var answer = optionRow.defaultAnswer = PrefabChild<UIAttributeToggle>(options.OptionPrefab, "Answer");
        answer.selectionImage = PrefabChild<Image>(answer.gameObject, "Selection");
        answer.selectionImage.gameObject.SetActive(false);
        // Its button picks it or takes the pick back.
        using (EngineHost.BeginPrefab())
            answer.toggle = Button(answer.gameObject, answer.Toggle);
        options.gameObject.AddComponent<Button>();
        options.content = Panel<HorizontalLayoutGroup>(options.transform, "Columns");
        options.containerColumn1 = Panel<VerticalLayoutGroup>(options.content.transform, "Column1").transform;
        options.containerColumn2 = Panel<VerticalLayoutGroup>(options.content.transform, "Column2").transform;
        options.ResetOptionsBtn = Button(options.gameObject, options.ResetSelection);
        var productEditors = Panel<UIProductEditorControllerManager>(canvas, "ProductEditors");
        productEditors.productEditorPrefab = Prefab<UIProductEditorController>("ProductEditor");
        // Its entries' row, its own (the rule would hand it the series options' columns).
        productEditors.productEditorsContainer = Panel<HorizontalLayoutGroup>(productEditors.transform, "Entries");
        // A product's options under its entry open when it is clicked: edit (its series shown to
        // replace it) and remove. A missing category's icon searches for what the drawing needs
        // of it.
        var entry = productEditors.productEditorPrefab.GetComponent<UIProductEditorController>();
        var editorOptions = entry.productOptions = PrefabChild<RectTransform>(productEditors.productEditorPrefab, "Options").gameObject;
        editorOptions.SetActive(false);
        productEditors.productEditorAddPrefab = Prefab<UIProductEditorAddController>("ProductEditorAdd");
        using (EngineHost.BeginPrefab())
        {
            Button(entry.gameObject, entry.ClickedThisProduct);
            Button(editorOptions, entry.EditProduct);
            Button(editorOptions, entry.RemoveProduct);
            Button(productEditors.productEditorAddPrefab, productEditors.productEditorAddPrefab.GetComponent<UIProductEditorAddController>().OnClicked);
        }
        var brochure = Panel<UIBrochureDownloadManager>(canvas, "BrochureDownload");
        brochure.brochureCoverImageButtonPrefab = Prefab<UIBrochureCoverImageButton>("BrochureCover", typeof(Toggle));
        brochure.specBookletCoverImageButtonPrefab = Prefab<UIBrochureCoverImageButton>("SpecBookletCover", typeof(Toggle));
        brochure.drawingScreenshotSelectorPrefab = Prefab<UIBrochureDrawingScreenshotSelector>("DrawingScreenshotSelector");
        brochure.screenshotButtonPrefab = Prefab<UIBrochureScreenshotButton>("ScreenshotButton");
        // A cover's toggle (one on in each list) reports the picked cover; the screenshot list
        // opens from a drawing's row.
        brochure.brochureCoverImagesHolder = Panel<ToggleGroup>(brochure.transform, "BrochureCovers").transform;
        brochure.specBookletCoverImagesHolder = Panel<ToggleGroup>(brochure.transform, "SpecBookletCovers").transform;
        foreach (var prefab in new[] { brochure.brochureCoverImageButtonPrefab, brochure.specBookletCoverImageButtonPrefab })
        {
            var cover = prefab.GetComponent<UIBrochureCoverImageButton>();
            cover.tgl = prefab.GetComponent<Toggle>();
            cover.tgl.onValueChanged.AddListener(cover.OnButtonPressed);
        }
        // The list holds the gallery's screenshots (added as they are taken): a drawing's row
        // opens it and a screenshot's button gives the row that one; another button opens it to
        // give one to every drawing.
        brochure.screenshotDropdownPanel = Panel<RectTransform>(brochure.transform, "ScreenshotDropdown").gameObject;
        brochure.screenshotButtonHolder = Panel<RectTransform>(brochure.screenshotDropdownPanel.transform, "Screenshots");
        brochure.screenshotDropdownPanel.SetActive(false);
        var drawingRow = brochure.drawingScreenshotSelectorPrefab.GetComponent<UIBrochureDrawingScreenshotSelector>();
        var screenshot = brochure.screenshotButtonPrefab.GetComponent<UIBrochureScreenshotButton>();
        using (EngineHost.BeginPrefab())
        {
            Button(drawingRow.gameObject, drawingRow.OnScreenshotSelectionButton);
            Button(screenshot.gameObject, screenshot.OnScreenshotButton);
        }
        var replaceAll = Panel<Button>(brochure.transform, "ReplaceAllScreenshots");
        replaceAll.onClick.AddListener(() => brochure.ShowScreenshotSelectionDropdown(replaceAll.transform, -1));
        // The booklet's contact card: the user's, the office's or a blank one, picked from its
        // list; the user's edited in its form (the names and e-mail are required) and saved; its
        // logo shown or left out.
        brochure.contactInfoDropdown = Panel<TMP_Dropdown>(brochure.transform, "Contact");
        brochure.contactInfoDropdown.AddOptions(new List<string> { "User", "Office", "Custom" });
        brochure.contactInfoDropdown.onValueChanged.AddListener(brochure.OnSpecBookletContactDropdown);
        brochure.contactInfoEditButton = Button(brochure.gameObject, brochure.ContactInfoEditInit);
        var contactEdit = brochure.contactInfoEditPanel = Panel<RectTransform>(brochure.transform, "ContactEdit").gameObject;
        brochure.firstNameField = ContactField(contactEdit.transform, "FirstName");
        brochure.lastNameField = ContactField(contactEdit.transform, "LastName");
        brochure.usernameField = ContactField(contactEdit.transform, "Email");
        brochure.jobTitleField = Panel<TMP_InputField>(contactEdit.transform, "JobTitle");
        brochure.directLineField = Panel<TMP_InputField>(contactEdit.transform, "DirectLine");
        brochure.extensionField = Panel<TMP_InputField>(contactEdit.transform, "Extension");
        brochure.mobileField = Panel<TMP_InputField>(contactEdit.transform, "Mobile");
        Button(contactEdit, brochure.ContactInfoEditSave);
        // The form's button to pick the logo.
        Button(contactEdit, brochure.OnSelectImageButton);
        contactEdit.SetActive(false);
        var showLogo = Panel<Toggle>(brochure.transform, "ShowLogo");
        showLogo.isOn = true;
        showLogo.onValueChanged.AddListener(brochure.ToggleLogoOnContactPreview);
        // The prepared file's panel, shown from a continue on: its download (nothing to download
        // until a file is prepared) and its cancel, which stops the preparing or closes it.
        brochure.downloadFilePanel = Panel<RectTransform>(brochure.transform, "DownloadFile").gameObject;
        brochure.downloadButton = Button(brochure.downloadFilePanel, brochure.OnDownloadButtonPressed);
        brochure.downloadButton.interactable = false;
        Button(brochure.downloadFilePanel, brochure.OnCancelButtonPressed);
        brochure.downloadFilePanel.SetActive(false);
        var cart = Panel<UIEcommerceManager>(canvas, "ShoppingCart");
        // The cart button beside the quit button, with the count of drawings in the cart (the
        // drawing cards offer the cart while it shows), opens the cart: the cart shows while its
        // state lasts, and its close button goes back to the room.
        var cartButton = Panel<Button>(uiManager.transform, "Cart");
        uiManager.ecommerceButton = cartButton.gameObject;
        uiManager.shoppingCartCountText = Panel<TextMeshProUGUI>(cartButton.transform, "Count");
        EntersState(cartButton, DORRATECState.EcommerceSummary);
        ShowsIn(new[] { DORRATECState.EcommerceSummary }, cart);
        EntersState(Panel<Button>(cart.transform, "CloseCart"), DORRATECState.RoomEdit3D);
        cart.cartItemPrefab = Prefab<UIEcommerceShoppingCartItem>("CartItem");
        cart.cartItemPrefab.GetComponent<UIEcommerceShoppingCartItem>().productDetailsPrefab = Prefab<UIProductDetailCartItem>("CartProduct");
        // A row: its quantity (a whole number), taken as its editing ends; its delete button; the toggle that shows
        // its products (shown at first). The rows' list, a row and its products fit their contents.
        var cartRow = cart.cartItemPrefab.GetComponent<UIEcommerceShoppingCartItem>();
        cart.cartItemsList = Panel<VerticalLayoutGroup>(cart.transform, "Items").transform;
        cart.cartItemPrefab.AddComponent<HorizontalLayoutGroup>();
        cart.cartItemPrefab.AddComponent<ContentSizeFitter>();
        using (EngineHost.BeginPrefab())
        {
            cartRow.quantityField = Panel<TMP_InputField>(cartRow.transform, "Quantity");
            cartRow.quantityField.contentType = TMP_InputField.ContentType.IntegerNumber;
            cartRow.quantityField.onEndEdit.AddListener(cartRow.OnEditQuantity);
            Button(cartRow.gameObject, cartRow.OnDeleteButton);
            var cartProducts = Panel<VerticalLayoutGroup>(cartRow.transform, "Products");
            cartProducts.gameObject.AddComponent<ContentSizeFitter>();
            cartRow.productDetailsList = Panel<RectTransform>(Panel<RectTransform>(cartProducts.transform, "Details"), "List");
            var showProducts = Panel<Toggle>(cartRow.transform, "ShowProducts");
            showProducts.isOn = true;
            showProducts.onValueChanged.AddListener(cartRow.OnShowProductDetailToggle);
            // Its select toggle, and a product row's delete button.
            Panel<Toggle>(cartRow.transform, "Select").onValueChanged.AddListener(cartRow.OnSelectToggle);
            var cartProduct = cartRow.productDetailsPrefab.GetComponent<UIProductDetailCartItem>();
            Button(cartProduct.gameObject, cartProduct.OnDeleteButton, "DeleteProduct");
        }

        // The tooltip (its fade is an animation: shown, then faded out by the bool FadeOut) and the
        // tutorial overlay with an animator of its own (the steps were the controller asset's).
        var tooltip = Panel<Animator>(canvas, "Tooltip");
        var tooltipController = new AnimatorController { defaultState = "Shown" };
        tooltipController.AddState("Shown");
        tooltipController.AddState("FadeOut", ScriptableObject.CreateInstance<FadeOutEnd>());
        tooltipController.AddTransition("FadeOut", "FadeOut");
        tooltip.runtimeAnimatorController = tooltipController;
        Panel<TextMeshProUGUI>(tooltip.transform, "Text");
        tooltip.gameObject.AddComponent<UITooltip>();
        tooltip.gameObject.AddComponent<HorizontalLayoutGroup>();
        var tutorial = Panel<TutorialManager>(canvas, "Tutorial");
        tutorial.TutorialCanvas = tutorial.gameObject.AddComponent<CanvasGroup>();
        tutorial.TutorialAnimator = tutorial.gameObject.AddComponent<Animator>();
        var tutorialController = new AnimatorController { defaultState = "Init" };
        tutorialController.AddState("Init");
        // Its steps: each moves the pointer and card onto the toolbar; NextStep goes on, BackStep
        // back; step 3 opens the drawing editor with the starting product, step 4 adds the
        // finishing product and step 5 saves the drawing and leaves the editor.
        for (int step = 1; step <= TutorialSteps; step++)
        {
            var state = ScriptableObject.CreateInstance<TutorialAnimatorStep>();
            state.step = step;
            state.CardTextString = "Tutorial step " + step;
            state.isFurtherExplanation = step == 2;
            tutorialController.AddState("Step" + step, state);
            tutorialController.AddTransition("NextStep", "Step" + step, step == 1 ? "Init" : "Step" + (step - 1));
            if (step > 1) tutorialController.AddTransition("BackStep", "Step" + (step - 1), "Step" + step);
        }
        // After the last step NextStep shows the end window.
        tutorialController.AddState("End", ScriptableObject.CreateInstance<TutorialEnd>());
        tutorialController.AddTransition("NextStep", "End", "Step" + TutorialSteps);
        tutorial.TutorialAnimator.runtimeAnimatorController = tutorialController;
        // Its start window (start: the first step, or close), its card (next, back, close) with
        // the step's number and text, and its end window (close); the windows start hidden.
        tutorial.StartWindow = Panel<RectTransform>(tutorial.transform, "StartWindow").gameObject;
        Button(tutorial.StartWindow, tutorial.NextStep);
        Button(tutorial.StartWindow, tutorial.StopTutorial);
        tutorial.card = Panel<RectTransform>(tutorial.transform, "Card");
        tutorial.cardStep = Panel<TextMeshProUGUI>(tutorial.card, "Step");
        tutorial.cardText = Panel<TextMeshProUGUI>(tutorial.card, "Text");
        foreach (UnityAction onClick in new UnityAction[] { tutorial.NextStep, tutorial.BackStep, tutorial.StopTutorial })
            Button(tutorial.card.gameObject, onClick);
        tutorial.EndWindow = Panel<RectTransform>(tutorial.transform, "EndWindow").gameObject;
        Button(tutorial.EndWindow, tutorial.StopTutorial);
        tutorial.StartWindow.SetActive(false);
        tutorial.EndWindow.SetActive(false);
        tutorial.startingProductNumber = "AR-100-W";
        tutorial.finishingProductNumber = "FL-200-DC";
        tutorial.gameObject.AddComponent<AnalyticsTutorialController>();
        var allSteps = new List<int> { 1, 2, 3, 4, 5 };
        toolbar.gameObject.AddComponent<TutorialPointerAnchor>().Steps = allSteps;
        toolbar.gameObject.AddComponent<TutorialCardAnchor>().Steps = allSteps;
        toolbar.gameObject.AddComponent<TutorialFurtherInfoAnchor>().Steps = new List<int> { 2 };
        Panel<Image>(toolbar.transform, "TutorialShadow").gameObject.AddComponent<TutorialShadow>().Steps = new List<int> { 1 };
        Panel<TutorialEnterDrawingEditor>(tutorial.transform, "EnterDrawingEditor").Steps = new List<int> { 3 };
        Panel<TutorialAutoCompleteDrawing>(tutorial.transform, "AutoCompleteDrawing").Steps = new List<int> { 4 };
        Panel<TutorialExitDrawingEditor>(tutorial.transform, "ExitDrawingEditor").Steps = new List<int> { 5 };
        Panel<TutorialSearchProduct>(tutorial.transform, "SearchProduct").Steps = new List<int> { 2 };
        // The tab bars: the left menu's, the download panel's, the room panel's and the settings
        // menu's. A tab's button raises its panel; its manager paints the chosen tab in the
        // palette's primary colour and the others in its disabled text colour.
        PaletteColor active = Palette("primary", "main"), inactive = Palette("text", "disabled");
        var left = Panel<UITabsManager>(toolbar.leftMenu, "Tabs");
        (left.TabActive, left.IconActive, left.TabInactive, left.IconInactive) = (active, active, inactive, inactive);
        left.tabs = new List<UITabController>();
        foreach (var (id, panel) in new (UITabController.TabInfo.TabId, Component)[] { (UITabController.TabInfo.TabId.RoomTemplates, roomTemplates),
            (UITabController.TabInfo.TabId.ProductCatalog, catalogue), (UITabController.TabInfo.TabId.MySpec, mySpec), (UITabController.TabInfo.TabId.OfflineProducts, offline) })
        {
            var tab = Panel<UITabController>(left.transform, id + "Tab");
            tab.uiTabsManager = left;
            tab.tabInfo = new UITabController.TabInfo { tabId = id, tabImage = tab.gameObject.AddComponent<Image>(), iconImage = Panel<Image>(tab.transform, "Icon"), tabPanel = panel.transform };
            tab.gameObject.AddComponent<Button>().onClick.AddListener(tab.TabClicked);
            left.tabs.Add(tab);
        }
        // The tutorial's step 2 opens the catalogue tab it searches; every step closes the settings
        // menu the tutorial is started from.
        var openCatalogue = Panel<TutorialStepListener>(tutorial.transform, "OpenCatalogue");
        openCatalogue.Steps = new List<int> { 2 };
        openCatalogue.OnStep = new UnityEvent();
        openCatalogue.OnStep.AddListener(left.tabs.Find(t => t.tabInfo.tabId == UITabController.TabInfo.TabId.ProductCatalog).TabClicked);
        var closeSettings = Panel<TutorialAllStepListener>(tutorial.transform, "CloseSettings");
        closeSettings.OnStep = new UnityEvent<int>();
        closeSettings.OnStep.AddListener(_ => settings.transform.parent.gameObject.SetActive(false));
        var downloads = Panel<UIDownloadTabsManager>(canvas, "DownloadTabs");
        ShowsIn(new[] { DORRATECState.DownloadPanel }, downloads);
        (downloads.TabActive, downloads.TabInactive) = (active, inactive);
        downloads.galleryFilterButtons = Panel<RectTransform>(downloads.transform, "GalleryFilters").gameObject;
        // The gallery's filters: all, 4K, standard and 360 pictures.
        foreach (UnityAction onClick in new UnityAction[] { gallery.ShowAllImages, gallery.ShowHDImages, gallery.ShowStandardImages, gallery.Show360Images })
            Button(downloads.galleryFilterButtons, onClick);
        // A tab per download: the gallery's pictures, the brochure (its panel the one with the
        // covers and drawings) and the other prints, a panel each; a print's panel has the
        // continue button that prepares its file by its print type. The brochure's waits until
        // each drawing has its screenshot.
        var printTypes = new[] { null, "", "spec-booklet", "submittal", "schedule", "long-spec", "short-spec", "manufacturer-specsheet", "revit", "csi" };
        downloads.tabs = new List<UIDownloadTabController>();
        foreach (UIDownloadTabController.TabInfo.TabId id in Enum.GetValues(typeof(UIDownloadTabController.TabInfo.TabId)))
        {
            Component panel = id == UIDownloadTabController.TabInfo.TabId.Gallery ? gallery
                : id == UIDownloadTabController.TabInfo.TabId.Brochure ? brochure : Panel<RectTransform>(canvas, id + "Panel");
            ShowsIn(new[] { DORRATECState.DownloadPanel }, panel);
            var tab = Panel<UIDownloadTabController>(downloads.transform, id + "Tab");
            tab.uiDownloadTabsManager = downloads;
            tab.tabInfo = new UIDownloadTabController.TabInfo { tabId = id, barImage = Panel<Image>(tab.transform, "Bar"), title = Panel<TextMeshProUGUI>(tab.transform, "Title"), tabPanel = panel.transform };
            // The download locks and unlocks the tab's own button.
            tab.gameObject.AddComponent<Button>().onClick.AddListener(tab.TabClicked);
            downloads.tabs.Add(tab);
            string printType = printTypes[(int)id];
            if (printType != null)
            {
                var continueButton = Button(panel.gameObject, () => brochure.OnContinueButtonPressed(printType), "Continue" + id);
                if (id == UIDownloadTabController.TabInfo.TabId.Brochure) brochure.continueButton = continueButton;
            }
        }
        brochure.continueButton.interactable = false;
        // The toolbar's button opens the downloads; their close button goes back to the room.
        Button(toolbar.gameObject, downloads.ShowPannel);
        EntersState(Panel<Button>(downloads.transform, "CloseDownloads"), DORRATECState.RoomEdit3D);
        var rooms = Panel<UIRoomTabsManager>(roomTemplates.transform, "RoomTabs");
        (rooms.TabActive, rooms.IconActive, rooms.TabInactive, rooms.IconInactive) = (active, active, inactive, inactive);
        rooms.initialTab = UIRoomTabController.TabInfo.TabId.RoomTemplate;
        rooms.tabs = new List<UIRoomTabController>();
        foreach (UIRoomTabController.TabInfo.TabId id in Enum.GetValues(typeof(UIRoomTabController.TabInfo.TabId)))
        {
            var tab = Panel<UIRoomTabController>(rooms.transform, id + "Tab");
            tab.uiRoomTabsManager = rooms;
            tab.tabInfo = new UIRoomTabController.TabInfo { tabId = id, tabIcon = Panel<Image>(tab.transform, "Icon"), barImage = Panel<Image>(tab.transform, "Bar"),
                title = Panel<TextMeshProUGUI>(tab.transform, "Title"), tabPanel = Panel<RectTransform>(roomTemplates.transform, id + "Panel") };
            Button(tab.gameObject, tab.TabClicked);
            rooms.tabs.Add(tab);
        }
        var settingsTabs = Panel<UISettingsTabManager>(settings.transform, "Tabs");
        (settingsTabs.TabActive, settingsTabs.TabInactive) = (active, inactive);
        settingsTabs.tabs = new List<UISettingsTabController>();
        foreach (var (id, panel) in new[] { (0, Panel<RectTransform>(settings.transform, "General").gameObject), (1, settings.graphicsTab = Panel<RectTransform>(settings.transform, "Graphics").gameObject) })
        {
            var tab = Panel<UISettingsTabController>(settingsTabs.transform, "Tab" + id);
            tab.uiSettingsTabManager = settingsTabs;
            tab.tabInfo = new UISettingsTabController.TabInfo { tabId = id, barImage = Panel<Image>(tab.transform, "Bar"), iconImage = Panel<Image>(tab.transform, "Icon"),
                title = Panel<TextMeshProUGUI>(tab.transform, "Title"), tabPanel = panel.transform };
            Button(tab.gameObject, tab.TabClicked);
            settingsTabs.tabs.Add(tab);
        }
        // The room's screens: the toolbar, its view and cart buttons, the left menu and its tabs'
        // panels, the surfaces' and the catalogue's; the drawing editor's product list.
        ShowsIn(RoomStates, toolbar, uiManager.editViews, cartButton, toolbar.leftMenu, mySpec, catalogue, offline, roomTemplates, categories,
            search, options, tabs, wallOptions, mounting);
        ShowsIn(new[] { DORRATECState.DrawingEditor }, productEditors);
        return (toolbar, gallery, brochure);
    }

    const int TutorialSteps = 5;

    // The presentation tour (its manager beside the brain on the main camera, hiding the toolbar;
    // started from the toolbar, next and exit on its own panel), the settings' quality switch, and
    // the white label: the login screen's logo, title and copyright, the colours of the login
    // screen and the toolbar, the room's background.
    static void TourQualityAndBranding(Camera mainCamera, Transform canvas, UIManager uiManager, MainScreenController toolbar)
    {
        mainCamera.gameObject.AddComponent<CinemachineBrain>();
        var tour = mainCamera.gameObject.AddComponent<CinematicCameraManager>();
        tour.mainUI = toolbar.gameObject;
        Button(toolbar.gameObject, tour.EnterPresentationView);
        // Its button is counted in analytics.
        Named<Button>(toolbar, "EnterPresentationView").gameObject.AddComponent<AnalyticsController>().eventName = "Presentation_View";
        // Its panel shows while the tour runs, as the toolbar hides; leaving the tour shows the
        // toolbar again.
        var presentation = Panel<RectTransform>(canvas, "Presentation").gameObject;
        Named<Button>(toolbar, "EnterPresentationView").onClick.AddListener(() => presentation.SetActive(true));
        Button(presentation, tour.NextProductShot);
        Button(presentation, tour.ExitPresentationView).onClick.AddListener(() => { toolbar.gameObject.SetActive(true); presentation.SetActive(false); });
        presentation.SetActive(false);

        var quality = Panel<QualityManager>(uiManager.settingsMenu.transform, "Quality");
        quality.qualityText = Label(quality, "Level");
        foreach (UnityAction onClick in new UnityAction[] { quality.Previous, quality.Next, quality.SwitchSetting })
            Button(quality.gameObject, onClick);

        var login = uiManager.loginManager;
        Panel<Image>(login.transform, "Logo").gameObject.AddComponent<LogoOverride>();
        login.loginButton.gameObject.AddComponent<ButtonColorsOverride>();
        var copyright = Panel<TextMeshProUGUI>(login.transform, "Copyright");
        copyright.text = "© Visual Spec Builder";
        var link = copyright.gameObject.AddComponent<LinkOverride>();
        link.LinkType = LinkOverride.linkType.copyright;
        link.tmpro = copyright;
        link.tmpInput = None<TMP_InputField>();
        // The title names the app (the white label's title in its place).
        var title = Panel<TextMeshProUGUI>(login.transform, "Title");
        title.text = "Visual Spec Builder";
        var appName = title.gameObject.AddComponent<NameOverride>();
        appName.tmpro = title;
        appName.tmpInput = None<TMP_InputField>();

        // The palette's colours on the login screen and the toolbar: their backgrounds in the
        // surface's light shade (keeping their alpha), labels in the text colour, buttons and
        // toggles in the primary's shades, a shade a state (the login button too); an input
        // field's parts keep the colours its marker gives them. The room's background takes the
        // surface's dark shade.
        PaletteColor main = Palette("primary", "main"), light = Palette("primary", "light"), dark = Palette("primary", "dark"),
            disabled = Palette("text", "disabled"), text = Palette("text", "primary");
        var loginColours = login.loginButton.GetComponent<ButtonColorsOverride>();
        (loginColours.colorRef, loginColours.disabledColorRef, loginColours.highlightColorRef, loginColours.pressedColorRef, loginColours.selectedColorRef) = (main, disabled, light, dark, main);
        foreach (var screen in new Component[] { login, toolbar })
        {
            var background = Panel<Image>(screen.transform, "Background");
            background.transform.SetAsFirstSibling();
            background.gameObject.AddComponent<ImageColorOverride>().colorRef = Palette("surface", "light");
            foreach (var widget in screen.GetComponentsInChildren<UIBehaviour>(true))
            {
                var go = widget.gameObject;
                if (go.GetComponentInParent<TMP_InputField>(true) || go.GetComponentInParent<TMP_Dropdown>(true) || go.GetComponent<ColorOverride>())
                    continue;
                if (widget is TextMeshProUGUI)
                    go.AddComponent<TextColorOverride>().colorRef = text;
                else if (widget is Toggle)
                {
                    var colours = go.AddComponent<ToggleColorOverride>();
                    (colours.colorRef, colours.disabledColorRef, colours.highlightColorRef, colours.pressedColorRef, colours.selectedColorRef) = (main, disabled, light, dark, main);
                }
                else if (widget is Button)
                {
                    var colours = go.AddComponent<ButtonColorsOverrideAlpha>();
                    (colours.colorRef, colours.disabledColorRef, colours.highlightColorRef, colours.pressedColorRef, colours.selectedColorRef) = (main, disabled, light, dark, main);
                }
            }
        }
        mainCamera.gameObject.AddComponent<HDAdditionalCameraData>();
        mainCamera.gameObject.AddComponent<CameraOverride>().colorRef = Palette("surface", "dark");
    }

    // The spec selection's and sign-up's dialogs; the windows start closed.
    static (UIExploreDorratec explore, UICreateMySpace createMySpace) Dialogs(Transform canvas, UISpecSelectionManager selection)
    {
        var explore = Panel<UIExploreDorratec>(canvas, "ExploreDorratec");
        ShowsIn(new[] { DORRATECState.ExploreDorratecNavigation }, explore);
        explore.LayoutPrefab = Prefab<UILayoutType>("Layout", typeof(UITooltipController));
        // The demo facilities: a fixed slot per building class, pressable once a demo project
        // fills it, in the facility step that hides when the demo account has no projects.
        explore.FacilityContentContainer = Panel<RectTransform>(explore.transform, "Facilities");
        explore.FacilityGO = explore.FacilityContentContainer.gameObject;
        foreach (var type in new[] { "Commercial", "Institutional", "Residential" })
        {
            var slot = Panel<UIFacilityType>(explore.FacilityContentContainer, type);
            slot.projectType = type;
            slot.FacilityButton = Button(slot.gameObject, slot.OnFacilityTypeClicked);
            slot.FacilityButton.interactable = false;
        }
        // The layout and floor-plan tiles pick themselves; the dialogues' continue and back
        // buttons, and the space's name checked as it is typed.
        explore.LayoutPrefab.AddComponent<Button>().onClick.AddListener(explore.LayoutPrefab.GetComponent<UILayoutType>().OnLayoutTypeSelected);
        explore.ContinueBtn = Button(explore.gameObject, explore.OnContinueButtonClicked);
        Button(explore.gameObject, explore.OnBackButtonClicked);
        var createMySpace = Panel<UICreateMySpace>(canvas, "CreateMySpace");
        ShowsIn(new[] { DORRATECState.CreateMySpace }, createMySpace);
        createMySpace.FloorPlanPrefab = Prefab<UISpaceFloorPlan>("FloorPlan", typeof(UITooltipController)).GetComponent<UISpaceFloorPlan>();
        createMySpace.FloorPlanPrefab.gameObject.AddComponent<Button>().onClick.AddListener(createMySpace.FloorPlanPrefab.OnClick);
        createMySpace.ContinueBtn = Button(createMySpace.gameObject, createMySpace.OnContinueButtonClicked);
        Button(createMySpace.gameObject, createMySpace.OnBackButtonClicked);
        createMySpace.SpaceName = Panel<TMP_InputField>(createMySpace.transform, "SpaceName");
        createMySpace.SpaceName.onValueChanged.AddListener(createMySpace.OnSpaceNameEdit);
        // The guest's sign-in popup starts hidden; its close button hides it again. Its sign-up
        // button.
        var guestLogin = Panel<UIGuestLogin>(canvas, "GuestLogin");
        guestLogin.canvas = guestLogin.gameObject.AddComponent<CanvasGroup>();
        guestLogin.canvas.alpha = 0;
        guestLogin.canvas.interactable = guestLogin.canvas.blocksRaycasts = false;
        Button(guestLogin.gameObject, guestLogin.ClosePopUp);
        Button(guestLogin.gameObject, guestLogin.SignUp);
        // The update dialogue fades in while the start waits in its state.
        var update = Panel<UIUpdateDialogue>(canvas, "UpdateDialogue");
        ShowsIn(new[] { DORRATECState.UpdateDialogue }, update);
        update.canvas = update.GetComponent<CanvasGroup>();
        // Its link: the installer's address, underlined while the pointer is over it, opened when
        // clicked.
        var link = Button(update.gameObject, update.LinkClicked);
        update.LinkBox = Panel<TextMeshProUGUI>(link.transform, "Link");
        var hover = link.gameObject.AddComponent<EventTrigger>();
        foreach (var (id, call) in new (EventTriggerType, UnityAction)[] { (EventTriggerType.PointerEnter, update.OnHoverLink), (EventTriggerType.PointerExit, update.onExitHoverLink) })
        {
            var entry = new EventTrigger.Entry { eventID = id };
            entry.callback.AddListener(_ => call());
            hover.triggers.Add(entry);
        }
        // The wizards and the date picker hide their own parent when done.
        var newProject = Panel<UINewProjectValidator>(Panel<RectTransform>(canvas, "NewProjectWindow"), "NewProject");
        newProject.indexControllerStepOne = Panel<UINewProjectIndexController>(newProject.transform, "StepOne");
        newProject.indexControllerStepTwo = Panel<UINewProjectIndexController>(newProject.transform, "StepTwo");
        newProject.buildingTypePrefab = Prefab<UIBuildingTypeButton>("BuildingType", typeof(Button));
        newProject.locationSelector = Location(newProject.transform, true);
        newProject.collaboratorTabPrefab = Prefab<UINewProjectCollaboratorTab>("CollaboratorTab");
        Permission(newProject.collaboratorTabPrefab, newProject.collaboratorTabPrefab.GetComponent<UINewProjectCollaboratorTab>().OnChangePermissions);
        newProject.collaboratorEmailButtonPrefab = Prefab<UINewProjectCollaboratorTab>("CollaboratorEmail");
        // Step one's required fields (the bid date takes its dashes as it is typed), a button per
        // building class, and the layout groups the steps and collaborator lists rebuild.
        newProject.gameObject.AddComponent<VerticalLayoutGroup>();
        newProject.newProjectNameField = Required(newProject, "ProjectName");
        newProject.newProjectBidDateField = Required(newProject, "BidDate");
        newProject.newProjectBidDateField.onValueChanged.AddListener(newProject.CheckDateFormat);
        newProject.newProjectAreaField = Required(newProject, "Area");
        newProject.buildingClassList = new List<UIBuildingClassButton>();
        newProject.collaboratorTabHolder = Panel<VerticalLayoutGroup>(Panel<RectTransform>(newProject.transform, "Collaborators"), "Tabs").transform;
        newProject.collaboratorEmailButtonHolder = Panel<GridLayoutGroup>(newProject.transform, "CollaboratorEmails").transform;
        var newMasters = Panel<UINewMastersValidator>(Panel<RectTransform>(canvas, "NewMastersWindow"), "NewMasters");
        newMasters.indexControllerStepOne = Panel<UINewProjectIndexController>(newMasters.transform, "StepOne");
        newMasters.indexControllerStepTwo = Panel<UINewProjectIndexController>(newMasters.transform, "StepTwo");
        newMasters.buildingTypePrefab = Prefab<UIMastersBuildingTypeButton>("MastersBuildingType", typeof(Button));
        newMasters.locationSelector = Location(newMasters.transform, true);
        newMasters.collaboratorTabPrefab = Prefab<UINewMastersCollaboratorTab>("MastersCollaboratorTab");
        Permission(newMasters.collaboratorTabPrefab, newMasters.collaboratorTabPrefab.GetComponent<UINewMastersCollaboratorTab>().OnChangePermissions);
        newMasters.collaboratorEmailButtonPrefab = Prefab<UINewMastersCollaboratorTab>("MastersCollaboratorEmail");
        newMasters.gameObject.AddComponent<VerticalLayoutGroup>();
        newMasters.newProjectNameField = Panel<TMP_InputField>(newMasters.transform, "MastersName");
        var mastersName = newMasters.newProjectNameField.gameObject.AddComponent<UINewMastersRequiredField>();
        newMasters.newProjectNameField.onEndEdit.AddListener(mastersName.CheckIfEmpty);
        newMasters.newProjectNameField.onSelect.AddListener(_ => mastersName.OnSelectField());
        newMasters.buildingClassList = new List<UIMastersBuildingClassButton>();
        newMasters.collaboratorTabHolder = Panel<VerticalLayoutGroup>(Panel<RectTransform>(newMasters.transform, "Collaborators"), "Tabs").transform;
        newMasters.collaboratorEmailButtonHolder = Panel<GridLayoutGroup>(newMasters.transform, "CollaboratorEmails").transform;
        for (int i = 1; i <= 3; i++)
        {
            var projectClass = Panel<UIBuildingClassButton>(newProject.transform, "BuildingClass" + i);
            Button(projectClass.gameObject, projectClass.OnButtonPressed);
            newProject.buildingClassList.Add(projectClass);
            var mastersClass = Panel<UIMastersBuildingClassButton>(newMasters.transform, "BuildingClass" + i);
            Button(mastersClass.gameObject, mastersClass.OnButtonPressed);
            newMasters.buildingClassList.Add(mastersClass);
        }
        // A building type's button picks it.
        var projectType = newProject.buildingTypePrefab.GetComponent<UIBuildingTypeButton>();
        newProject.buildingTypePrefab.GetComponent<Button>().onClick.AddListener(projectType.OnButtonPressed);
        var mastersType = newMasters.buildingTypePrefab.GetComponent<UIMastersBuildingTypeButton>();
        newMasters.buildingTypePrefab.GetComponent<Button>().onClick.AddListener(mastersType.OnButtonPressed);
        // The collaborator's address is typed in its field.
        newProject.collaboratorField = Panel<TMP_InputField>(newProject.transform, "Collaborator");
        newMasters.collaboratorField = Panel<TMP_InputField>(newMasters.transform, "Collaborator");
        Steps(newProject, newProject.indexControllerStepOne, newProject.indexControllerStepTwo, newProject.collaboratorField, newProject.AddCollaborator,
            newProject.OnContinueButtonStepOne, newProject.OnContinueButtonStepTwo, newProject.OnFinishButton);
        Steps(newMasters, newMasters.indexControllerStepOne, newMasters.indexControllerStepTwo, newMasters.collaboratorField, newMasters.AddCollaborator,
            newMasters.OnContinueButtonStepOne, newMasters.OnContinueButtonStepTwo, newMasters.OnFinishButton);
        // The bid date's button opens the date picker at the date typed; the picker's year is typed
        // in.
        Button(newProject.newProjectBidDateField.gameObject, newProject.OnBidDatePressed);
        var datePicker = Panel<UIDatePickerManager>(Panel<RectTransform>(canvas, "DatePickerWindow"), "DatePicker");
        datePicker.dayButtonPrefab = Prefab<Button>("Day").GetComponent<Button>();
        PrefabChild<TextMeshProUGUI>(datePicker.dayButtonPrefab.gameObject, "Label");
        datePicker.onDateSelected.AddListener(newProject.SetNewProjectBidDate);
        datePicker.yearField = Panel<TMP_InputField>(datePicker.transform, "Year");
        datePicker.yearField.onEndEdit.AddListener(datePicker.OnYearEdit);
        // The spec list's New Project and New Master buttons open the wizards for a new one, the
        // cards' Edit options for the card's (the list names it).
        var projectWindow = newProject.transform.parent.gameObject;
        var mastersWindow = newMasters.transform.parent.gameObject;
        Button(selection.gameObject, () => { selection.ShowNoOptions(); projectWindow.SetActive(true); }, "NewProjectButton");
        Button(selection.gameObject, () => { selection.ShowNoOptions(); mastersWindow.SetActive(true); }, "NewMastersButton");
        Option(selection.editProjectOptionsPanel, () => projectWindow.SetActive(true), "EditProject");
        Option(selection.editMastersOptionsPannel, () => mastersWindow.SetActive(true), "EditMasters");
        foreach (var window in new Component[] { newProject.transform.parent, newMasters.transform.parent, datePicker.transform.parent })
            window.gameObject.SetActive(false);
        return (explore, createMySpace);
    }

    // A wizard's steps and its close: each step's form with its continue (the first open, the
    // second closed until the first is done); a step done shows its summary, whose back button
    // opens the step again and closes the next. The second's summary goes on with the
    // collaborator's add (the address typed in) and the finish.
    static void Steps(Component wizard, UINewProjectIndexController one, UINewProjectIndexController two, TMP_InputField collaborator,
        UnityAction<string> addCollaborator, UnityAction continueOne, UnityAction continueTwo, UnityAction finish)
    {
        Button(one.expandPanel = Panel<RectTransform>(one.transform, "Form").gameObject, continueOne);
        Button(two.expandPanel = Panel<RectTransform>(two.transform, "Form").gameObject, continueTwo);
        Button(wizard.gameObject, () => wizard.transform.parent.gameObject.SetActive(false), "Close" + wizard.name);
        one.collapsePanel = Panel<RectTransform>(one.transform, "Done").gameObject;
        Button(one.collapsePanel, () => { one.Collapse(true); two.ResetToCollapse(false); }, "BackToStepOne");
        two.collapsePanel = Panel<RectTransform>(two.transform, "Done").gameObject;
        Button(two.collapsePanel, () => two.Collapse(true), "BackToStepTwo");
        Button(two.collapsePanel, () => addCollaborator(collaborator.text), "AddCollaborator");
        Button(two.collapsePanel, finish);
        foreach (var panel in new[] { two.expandPanel, one.collapsePanel, two.collapsePanel })
            panel.SetActive(false);
    }

    // A collaborator's permission list on its tab: owner, or removed.
    static void Permission(GameObject tab, UnityAction<int> onChange)
    {
        var permission = PrefabChild<TMP_Dropdown>(tab, "Permission");
        permission.AddOptions(new List<string> { "Owner", "Remove" });
        permission.onValueChanged.AddListener(onChange);
    }

    static UIProductDetailManager ProductDetail(Transform canvas, string name)
    {
        var card = Panel<UIProductDetailManager>(canvas, name);
        // The card shows and hides through its own group.
        card.canvasGroup = card.gameObject.AddComponent<CanvasGroup>();
        card.ui_prefab_ProductData = Prefab<UIProductDataController>("ProductData");
        // The picture that fades out as the card opens.
        card.fadeImg.Add(Panel<Image>(card.transform, "Fade"));
        // The product's attributes go in two columns.
        card.containerColumn1 = Panel<VerticalLayoutGroup>(card.transform, "Column1").transform;
        card.containerColumn2 = Panel<VerticalLayoutGroup>(card.transform, "Column2").transform;
        // The product number's field shows its text in its label; a click on the label copies it.
        card.productNumber = Panel<TMP_InputField>(card.transform, "ProductNumber");
        var number = Panel<TextMeshProUGUI>(card.productNumber.transform, "ProductNumberText");
        card.productNumber.onValueChanged.AddListener(value => number.text = value);
        var copy = number.gameObject.AddComponent<CopyTextToClipboard>();
        Set(copy, "tmproText", number);
        number.gameObject.AddComponent<Button>().onClick.AddListener(copy.TextWasClicked);
        // Its buttons: copy the details, download the Revit file and the spec sheet, publish the
        // draft series.
        Button(card.gameObject, card.OnCopyButtonPressed);
        card.downloadRevitFileButton = Button(card.gameObject, card.OnDownloadRevitFileButtonPressed).gameObject;
        card.downloadSpecSheetButton = Button(card.gameObject, card.OnDownloadSpecSheetButtonPressed).gameObject;
        card.publishDraftButton = Button(card.gameObject, card.OnPublishDraftButtonPressed).gameObject;
        return card;
    }

    // The floor material new rooms get (material id 0).
    static MaterialTileObject FloorTile()
    {
        var tile = ScriptableObject.CreateInstance<MaterialTileObject>();
        tile.name = tile.productTitle = "Floor Tiles";
        tile.materialId = 0;
        tile.materialTypes = MaterialTypes.Tiles;
        tile.tileMaterial = new Material(Shader.Find("HDRP/Lit")) { name = "Floor Tiles" };
        tile.cutoutMaterial = new Material(Shader.Find("HDRP/Lit")) { name = "Floor Tiles Cutout" };
        return tile;
    }

    // A colour of the white label's palette.
    static PaletteColor Palette(string category, string name)
    {
        var colour = ScriptableObject.CreateInstance<PaletteColor>();
        colour.ColorCategory = category;
        colour.ColorName = name;
        return colour;
    }

    // The tutorial's end: its window shows.
    class TutorialEnd : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) =>
            animator.GetComponent<TutorialManager>().EndWindow.SetActive(true);
    }

    // The tooltip's fade-out clip and the event at its end: the tooltip hides itself.
    class FadeOutEnd : StateMachineBehaviour
    {
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) =>
            animator.GetComponent<UITooltip>().OnFadeOut();
    }

    // Two toggles of one group under owner, the first on; its changes go to onChange.
    static Toggle TogglePair(Component owner, string first, string second, out Toggle other, UnityAction<bool> onChange)
    {
        var group = Panel<ToggleGroup>(owner.transform, first + second);
        var on = Panel<Toggle>(group.transform, first);
        other = Panel<Toggle>(group.transform, second);
        on.isOn = true;
        on.group = other.group = group;
        on.onValueChanged.AddListener(onChange);
        return on;
    }

    // A wall tile (material id 1); walls take its cut-out variant.
    static MaterialTileObject WallTile()
    {
        var tile = ScriptableObject.CreateInstance<MaterialTileObject>();
        tile.name = tile.productTitle = "Wall Tiles";
        tile.materialId = 1;
        tile.materialTypes = MaterialTypes.Marble;
        tile.tileMaterial = new Material(Shader.Find("HDRP/Lit")) { name = "Wall Tiles" };
        tile.cutoutMaterial = new Material(Shader.Find("HDRP/Lit")) { name = "Wall Tiles Cutout" };
        return tile;
    }

    // The room a spec starts with: 4 m by 3 m, 2.75 m high, with no id until the spec gives it one.
    static RoomDefinition DefaultRoom(MaterialTileObject floorTile)
    {
        var walls = new List<WallProperties>();
        foreach (var point in new[] { new Vector3(-2, 0, -1.5f), new Vector3(-2, 0, 1.5f), new Vector3(2, 0, 1.5f), new Vector3(2, 0, -1.5f) })
            walls.Add(new WallProperties(point, new List<float>(), new List<Color>(), new List<MaterialTileObject>(), new List<int>(), false, false,
                new List<GameObject>(), new List<string>(), new List<Vector3>()));
        return new RoomDefinition("Rectangular Room", walls, "", Color.white, null, -1, floorTile, 0,
            0.15f, 2.75f, 0.1f, new List<RoomDefinition.CustomLight>());
    }

    // A mounting height's button: its label, the height it stands for and its highlight.
    static GameObject MountPoint(string name)
    {
        var point = Prefab<OffsetHeightButton>(name, typeof(Button), typeof(UISwitchImage));
        PrefabChild<TextMeshProUGUI>(point, "Label");
        return point;
    }

    // A form's country, state and city fields: typing filters a list, ending the edit picks the
    // name matched, clicking a row of the list picks it (through the project's handlers in the
    // project and masters forms); the form's checks mark them.
    static UILocationSelection Location(Transform form, bool project = false)
    {
        var location = Panel<UILocationSelection>(form, "Location");
        location.countryListItemPrefab = Prefab<UIRegistrationListItem>("CountryItem", typeof(Button));
        location.stateListItemPrefab = Prefab<UIRegistrationListItem>("StateItem", typeof(Button));
        location.cityListItemPrefab = Prefab<UIRegistrationListItem>("CityItem", typeof(Button));
        var country = location.countryListItemPrefab.GetComponent<UIRegistrationListItem>();
        var state = location.stateListItemPrefab.GetComponent<UIRegistrationListItem>();
        var city = location.cityListItemPrefab.GetComponent<UIRegistrationListItem>();
        country.GetComponent<Button>().onClick.AddListener(project ? country.SetSelectedProjectCountry : (UnityAction)country.SetSelectedCountry);
        state.GetComponent<Button>().onClick.AddListener(project ? state.SetSelectedProjectState : (UnityAction)state.SetSelectedState);
        city.GetComponent<Button>().onClick.AddListener(project ? city.SetSelectedProjectCity : (UnityAction)city.SetSelectedCity);
        location.cityCap = 200;
        location.countriesField = Required(location, "Country");
        location.countriesField.onValueChanged.AddListener(location.SearchCountries);
        location.countriesField.onEndEdit.AddListener(location.OnEndEditCountry);
        location.statesField = Required(location, "State");
        location.statesField.onValueChanged.AddListener(location.SearchStates);
        location.statesField.onEndEdit.AddListener(location.OnEndEditState);
        location.citiesField = Required(location, "City");
        location.citiesField.onValueChanged.AddListener(location.SearchCities);
        location.citiesField.onEndEdit.AddListener(location.OnEndEditCity);
        return location;
    }

    // A required field of the booklet's contact form, marked as its editing ends.
    static TMP_InputField ContactField(Component owner, string name)
    {
        var field = Panel<TMP_InputField>(owner.transform, name);
        var required = field.gameObject.AddComponent<UIContactInfoRequiredFields>();
        required.isRequired = true;
        field.onEndEdit.AddListener(required.CheckIfEmpty);
        field.onSelect.AddListener(_ => required.OnSelectField());
        return field;
    }

    // A required field of the sign-up page: its underline and title grey, in the primary colour
    // while selected, in the secondary colour with "Required" when its editing ends empty.
    static TMP_InputField SignUpField(GameObject page, string name)
    {
        var field = Panel<TMP_InputField>(page.transform, name);
        var highlight = field.gameObject.AddComponent<UIInputFieldHighlight>();
        highlight.isRequired = true;
        (highlight.NeutralColor, highlight.SelectedColor, highlight.InvalidColor) = (Palette("text", "disabled"), Palette("primary", "main"), Palette("secondary", "main"));
        field.onEndEdit.AddListener(highlight.OnDeselect);
        field.onSelect.AddListener(_ => highlight.OnSelectField());
        return field;
    }

    // A form's input field with the marker that checks it as editing ends and shows it selected.
    static TMP_InputField Required(Component owner, string name)
    {
        var field = Panel<TMP_InputField>(owner.transform, name);
        var required = field.gameObject.AddComponent<UINewProjectRequiredField>();
        field.onEndEdit.AddListener(required.CheckIfEmpty);
        field.onSelect.AddListener(_ => required.OnSelectField());
        return field;
    }

    // A label under owner with the Localize that writes its term's text into it.
    static Localize Label(Component owner, string name) =>
        Panel<TextMeshProUGUI>(owner.transform, name).gameObject.AddComponent<Localize>();

    // The component on the object of that name under owner.
    static T Named<T>(Component owner, string name) where T : Component =>
        Array.Find(owner.GetComponentsInChildren<T>(true), c => c.name == name);

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    // A UI object under parent with the component.
    internal static T Panel<T>(Transform parent, string name) where T : Component
    {
        var panel = new GameObject(name, typeof(RectTransform));
        panel.transform.SetParent(parent, false);
        return panel.GetComponent<T>() ?? panel.AddComponent<T>();
    }

    // A button under parent, named after its handler, that calls it.
    internal static Button Button(GameObject parent, UnityAction onClick, string name = null)
    {
        var button = Panel<Button>(parent.transform, name ?? onClick.Method.Name);
        button.onClick.AddListener(onClick);
        return button;
    }

    // The input on a required marker's object: its text goes to onEndEdit and is checked as its
    // editing ends.
    static TMP_InputField RequiredInput(UILoginRequiredField required, UnityAction<string> onEndEdit)
    {
        var field = required.gameObject.AddComponent<TMP_InputField>();
        field.onEndEdit.AddListener(onEndEdit);
        field.onEndEdit.AddListener(required.CheckIfEmpty);
        return field;
    }

    // An input field under parent that hands its text to onEndEdit as its editing ends.
    static TMP_InputField Field(GameObject parent, string name, UnityAction<string> onEndEdit)
    {
        var field = Panel<TMP_InputField>(parent.transform, name);
        field.onEndEdit.AddListener(onEndEdit);
        return field;
    }

    // An object outside the scene that Instantiate copies in; the scene-load rule fills its fields.
    static GameObject Prefab<T>(string name, params Type[] more) where T : Component
    {
        using (EngineHost.BeginPrefab())
        {
            var prefab = new GameObject(name, typeof(RectTransform));
            if (prefab.GetComponent<T>() == null) prefab.AddComponent<T>();
            foreach (var type in more) prefab.AddComponent(type);
            return prefab;
        }
    }

    static T PrefabChild<T>(GameObject prefab, string name) where T : Component
    {
        using (EngineHost.BeginPrefab())
            return Panel<T>(prefab.transform, name);
    }

    // An empty reference, as the scene asset left it: the scene-load rule fills only the fields it
    // finds null, and a destroyed object reads as null to the code, as Unity's empty field does.
    static T None<T>() where T : Object
    {
        var holder = new GameObject("None");
        var none = typeof(T) == typeof(GameObject) ? (Object)holder : holder.AddComponent(typeof(T));
        Object.DestroyImmediate(holder);
        return (T)none;
    }

    // A private serialised field, as the inspector sets it.
    static void Set(object component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);

    // The pointer over the object calls onHover with true, leaving it with false (its
    // EventTrigger's pointer enter and exit, wired as the inspector does).
    static void Hover(GameObject target, UnityAction<bool> onHover)
    {
        var trigger = target.AddComponent<EventTrigger>();
        foreach (var (id, over) in new[] { (EventTriggerType.PointerEnter, true), (EventTriggerType.PointerExit, false) })
        {
            var entry = new EventTrigger.Entry { eventID = id };
            UnityEditor.Events.UnityEventTools.AddBoolPersistentListener(entry.callback, onHover, over);
            trigger.triggers.Add(entry);
        }
    }

    // A panel under parent, closed until code opens it.
    static GameObject Closed(Transform parent, string name)
    {
        var panel = Panel<RectTransform>(parent, name).gameObject;
        panel.SetActive(false);
        return panel;
    }

    // The screens show only in the states listed, as the scene's UiTransitions did: each one's
    // canvas group starts hidden, fades in as one of them is entered and out as they are left.
    static void ShowsIn(DORRATECState[] states, params Component[] screens)
    {
        foreach (var screen in screens)
        {
            var group = screen.GetComponent<CanvasGroup>() ?? screen.gameObject.AddComponent<CanvasGroup>();
            group.alpha = 0;
            group.interactable = group.blocksRaycasts = false;
            var fade = transitions.AddComponent<UiTransition>();
            Set(fade, "State", new List<DORRATECState>(states));
            Set(fade, "IncludeFade", group);
            Set(fade, "ExcludeFade", None<CanvasGroup>());
        }
    }

    // A button's StateChanger, which its click asks to enter the state by name.
    static void EntersState(Button button, DORRATECState state)
    {
        var changer = button.gameObject.AddComponent<StateChanger>();
        button.onClick.AddListener(() => changer.EnterStateTrigger(state.ToString()));
    }

    // StateListeners calling the handlers when the state is entered, or left.
    static void Listen(DORRATECState state, params UnityAction[] onEnter) => Listener(state, onEnter, new UnityAction[0]);

    static void ListenExit(DORRATECState state, params UnityAction[] onExit) => Listener(state, new UnityAction[0], onExit);

    static void Listener(DORRATECState state, UnityAction[] onEnter, UnityAction[] onExit)
    {
        var listener = new GameObject((onEnter.Length > 0 ? "Enter" : "Exit") + state).AddComponent<StateListener>();
        listener.State.Add(state);
        listener.OnStateEnter = new UnityEvent();
        listener.OnStateExit = new UnityEvent();
        foreach (var action in onEnter) listener.OnStateEnter.AddListener(action);
        foreach (var action in onExit) listener.OnStateExit.AddListener(action);
    }
}
