using System;
using System.Collections.Generic;
using System.Reflection;
using DORRATEC;
using DORRATEC.NetworkService;
using DORRATEC.UndoRedo;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;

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

    public static void Build()
    {
        // Cameras: the orbit rig (CameraManager walks its anchor in first-person view), the headset
        // rig, the 2D room editor's, the room thumbnails' and the drawing editor's.
        var anchor = new GameObject("CameraAnchor");
        anchor.AddComponent<CapsuleCollider>();
        anchor.AddComponent<Rigidbody>();
        var mainCamera = Child(anchor, "Main Camera").AddComponent<Camera>();
        mainCamera.gameObject.tag = "MainCamera";
        mainCamera.gameObject.AddComponent<AudioListener>();
        var xrRig = new GameObject("XRRig");
        var vrCamera = Child(xrRig, "VRCamera").AddComponent<Camera>();
        vrCamera.gameObject.AddComponent<AudioListener>().enabled = false;
        xrRig.SetActive(false);
        var thumbnailCamera = new GameObject("ThumbnailCamera").AddComponent<Camera>();
        thumbnailCamera.enabled = false;

        var eventSystem = new GameObject("EventSystem");
        eventSystem.AddComponent<EventSystem>();
        eventSystem.AddComponent<StandaloneInputModule>();

        var remoteDataService = new GameObject("RemoteDataService").AddComponent<RemoteDataService>();

        var stateManager = new GameObject("StateManager").AddComponent<StateManager>();
        stateManager.stateMachine = stateManager.gameObject.AddComponent<Animator>();
        stateManager.stateMachine.runtimeAnimatorController = StateController();

        // DorratecApplication's Awake and EnableUserInteraction take these from its own object.
        var app = new GameObject("DorratecApplication");
        var application = app.AddComponent<DorratecApplication>();
        var specBuilder = app.AddComponent<SpecBuilder>();
        var eventManager = app.AddComponent<EventManager>();
        var cameraManager = app.AddComponent<CameraManager>();
        app.AddComponent<DrawingPlacer>();
        application.remoteDataService = remoteDataService;
        specBuilder.remoteDataService = remoteDataService;
        eventManager.mainCamera = mainCamera;
        cameraManager.xrRig = xrRig;
        cameraManager.vrCameraTransform = vrCamera.transform;

        // The ScriptableObject databases, one of each, shared by every field that names it.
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

        // The singletons code finds with FindObjectOfType or Instance.
        var analytics = new GameObject("AnalyticsManager");
        analytics.AddComponent<AmplitudeAnalyticsHandler>();
        analytics.AddComponent<AnalyticsManager>();
        new GameObject("ConnectivityChecker").AddComponent<ConnectivityChecker>().checkInterval = 5f;
        new GameObject("SpecSceneManager").AddComponent<SpecSceneManager>();
        var roomManager = new GameObject("RoomManager").AddComponent<RoomManager>();
        roomManager.mainCamera = mainCamera;
        roomManager.thumbnailCamera = thumbnailCamera;
        var floorTile = FloorTile();
        roomManager.defaultFloorMaterial = floorTile;
        roomManager.defaultRoomDefinitions.Add(DefaultRoom(floorTile));
        // The doors, windows and ceiling lights rooms are decorated with.
        roomManager.wallDecorPrefabs = new List<GameObject>();
        foreach (WALL_DECOR_TYPE type in Enum.GetValues(typeof(WALL_DECOR_TYPE)))
        {
            var decor = Prefab<WallDecorType>(type.ToString(), typeof(BoxCollider));
            decor.GetComponent<WallDecorType>().type = type;
            if (type == WALL_DECOR_TYPE.Light)
                decor.AddComponent<CustomLightData>().lightObject = PrefabChild<HDAdditionalLightData>(decor, "Light");
            roomManager.wallDecorPrefabs.Add(decor);
        }
        new GameObject("ProjectConfigManager").AddComponent<ProjectConfigManager>();
        // The room MeshCreator builds, whose surfaces the room template collects.
        var room = new GameObject("Room").AddComponent<RoomTemplate>();
        roomManager.initialRoomTemplate = roomManager.currentRoomTemplate = room;
        var meshCreator = new GameObject("MeshCreator").AddComponent<MeshCreator>();
        meshCreator.roomCreationLocation = room.transform;
        new GameObject("ReflectionsRendering").AddComponent<ReflectionsRendering>();
        new GameObject("UndoRedoSystem").AddComponent<UndoRedoSystem>();
        new GameObject("UndoRedoSystemRoomEditor").AddComponent<UndoRedoSystemRoomEditor>();
        new GameObject("ColorSchema").AddComponent<ColorSchema>();
        new GameObject("GlowController").AddComponent<GlowController>();
        new GameObject("ScreenShooter").AddComponent<ScreenShooter>().mainCamera = mainCamera;
        var placement = new GameObject("PlacementRules");
        placement.AddComponent<WorldPlacementRulesEngine>();
        placement.AddComponent<ProductConnectionsRulesEngine>().connectionRulesDB = ScriptableObject.CreateInstance<ConnectionRulesDB>();

        var canvasObject = new GameObject("Canvas", typeof(RectTransform));
        canvasObject.AddComponent<Canvas>();
        var canvas = canvasObject.transform;
        var uiManager = Panel<UIManager>(canvas, "UIManager");
        uiManager.remoteDataService = remoteDataService;
        new GameObject("WhitelabelFeatureManager").AddComponent<UIWhitelabelFeatureManager>();

        // The room editor's instance must be set (its Awake) before the editor camera's Awake.
        var roomEditor = Panel<UIRoomEditor>(canvas, "RoomEditor");
        roomEditor.mainCanvas = canvasObject.GetComponent<Canvas>();
        var roomEditorCamera = Child(new GameObject("RoomEditorCameraAnchor"), "RoomEditorCamera");
        roomEditor.roomEditorCamera = roomEditorCamera.AddComponent<Camera>();
        roomEditor.roomEditorCamera.orthographic = true;
        roomEditorCamera.AddComponent<RoomEditorCamera>();

        var drawingEditor = new GameObject("DrawingEditorManager").AddComponent<DrawingEditorManager>();
        drawingEditor.cameraManager = cameraManager;
        var drawingEditorCamera = new GameObject("DrawingEditorCamera");
        drawingEditorCamera.AddComponent<Camera>();
        drawingEditor.drawingEditorCamera = drawingEditorCamera.AddComponent<DrawingEditorCamera>();
        drawingEditorCamera.SetActive(false);

        Login(canvas, uiManager, remoteDataService);
        uiManager.uiSpecSelectionManager = SpecSelection(canvas, application);
        // Two cards of one type: the catalogue product's and the generic product's.
        uiManager.uiSpecProductDetailManager = ProductDetail(canvas, "SpecProductDetail");
        uiManager.uiOfflineProductDetailManager = ProductDetail(canvas, "OfflineProductDetail");
        // The settings menu hides its own parent once it is filled.
        uiManager.settingsMenu = Panel<UISettingsManager>(Panel<RectTransform>(canvas, "SettingsMenu"), "Settings");
        uiManager.loadingScreenController = Panel<LoadingScreenController>(canvas, "LoadingScreen");
        Set(uiManager.loadingScreenController, "loadingText", new List<string> { "Loading..." });
        uiManager.loadingScreenController.gameObject.SetActive(false);

        // The room editing interface: toolbar, panels and their lists.
        // The toolbar is what the loading screen hides; the panels below fill while it shows.
        var mainUI = canvas;
        uiManager.mainUIInterface = Panel<MainScreenController>(canvas, "PNL_Main").gameObject;
        uiManager.uiMySpecManager = MySpec(mainUI);
        uiManager.uiTabsMaterialManager = TabsMaterial(mainUI, floorTile);
        var offlineProducts = Panel<UIOfflineProductManager>(mainUI, "OfflineProducts");
        offlineProducts.prefabProductCard = Prefab<UIProductDataController>("OfflineProductCard");
        var roomTemplates = Panel<UIRoomTemplatesManager>(mainUI, "RoomTemplates");
        roomTemplates.roomTemplateUIPrefab = Prefab<UIRoomTemplate>("RoomTemplateCard");
        roomTemplates.roomEditor = roomEditor;
        uiManager.uIRoomTemplatesManager = roomTemplates;
        var categories = Panel<UICategoryBrowseManager>(mainUI, "CategoryBrowse");
        categories.Category = Prefab<UICategoryController>("Category");
        categories.ProductType = Prefab<UICategoryProductTypeController>("ProductType");
        categories.ProductTypesContainer = Prefab<RectTransform>("ProductTypesContainer");
        Panel<ImageGallery>(mainUI, "Gallery").GalleryImagePrefab = Prefab<UIGalleryImage>("GalleryImage");
        var mounting = Panel<UIMountingController>(mainUI, "Mounting");
        mounting.mountPointUI = MountPoint("MountPoint");
        mounting.mountPointUiADA = MountPoint("MountPointADA");
        mounting.mountBarUI = Prefab<RectTransform>("MountBar");
        mounting.mountPointDraggablePrefab = Prefab<RectTransform>("MountPointDraggable");
        Panel<UIProductSearch>(mainUI, "ProductSearch").searchFilterPrefab = Prefab<UISearchFilter>("SearchFilter");
        Panel<UISearchResultOptionsManager>(mainUI, "SearchResultOptions").OptionPrefab = Prefab<UIOptionController>("Option");
        var productEditors = Panel<UIProductEditorControllerManager>(mainUI, "ProductEditors");
        productEditors.productEditorPrefab = Prefab<UIProductEditorController>("ProductEditor");
        productEditors.productEditorAddPrefab = Prefab<UIProductEditorAddController>("ProductEditorAdd");
        var brochure = Panel<UIBrochureDownloadManager>(mainUI, "BrochureDownload");
        brochure.brochureCoverImageButtonPrefab = Prefab<UIBrochureCoverImageButton>("BrochureCover", typeof(Toggle));
        brochure.specBookletCoverImageButtonPrefab = Prefab<UIBrochureCoverImageButton>("SpecBookletCover", typeof(Toggle));
        brochure.drawingScreenshotSelectorPrefab = Prefab<UIBrochureDrawingScreenshotSelector>("DrawingScreenshotSelector");
        brochure.screenshotButtonPrefab = Prefab<UIBrochureScreenshotButton>("ScreenshotButton");
        var cart = Panel<UIEcommerceManager>(mainUI, "ShoppingCart");
        cart.cartItemPrefab = Prefab<UIEcommerceShoppingCartItem>("CartItem");
        cart.cartItemPrefab.GetComponent<UIEcommerceShoppingCartItem>().productDetailsPrefab = Prefab<UIProductDetailCartItem>("CartProduct");

        // The spec selection's dialogs.
        var explore = Panel<UIExploreDorratec>(canvas, "ExploreDorratec");
        explore.LayoutPrefab = Prefab<UILayoutType>("Layout");
        var location = Panel<UILocationSelection>(canvas, "LocationSelection");
        location.countryListItemPrefab = Prefab<UIRegistrationListItem>("CountryItem");
        location.stateListItemPrefab = Prefab<UIRegistrationListItem>("StateItem");
        location.cityListItemPrefab = Prefab<UIRegistrationListItem>("CityItem");
        // The wizards hide their own parent when done.
        var newProject = Panel<UINewProjectValidator>(Panel<RectTransform>(canvas, "NewProjectWindow"), "NewProject");
        newProject.buildingTypePrefab = Prefab<UIBuildingTypeButton>("BuildingType");
        newProject.collaboratorTabPrefab = Prefab<UINewProjectCollaboratorTab>("CollaboratorTab");
        newProject.collaboratorEmailButtonPrefab = Prefab<UINewProjectCollaboratorTab>("CollaboratorEmail");
        var newMasters = Panel<UINewMastersValidator>(Panel<RectTransform>(canvas, "NewMastersWindow"), "NewMasters");
        newMasters.buildingTypePrefab = Prefab<UIMastersBuildingTypeButton>("MastersBuildingType");
        newMasters.collaboratorTabPrefab = Prefab<UINewMastersCollaboratorTab>("MastersCollaboratorTab");
        newMasters.collaboratorEmailButtonPrefab = Prefab<UINewMastersCollaboratorTab>("MastersCollaboratorEmail");
        var datePicker = Panel<UIDatePickerManager>(Panel<RectTransform>(canvas, "DatePickerWindow"), "DatePicker");
        datePicker.dayButtonPrefab = Prefab<Button>("Day").GetComponent<Button>();
        PrefabChild<TextMeshProUGUI>(datePicker.dayButtonPrefab.gameObject, "Label");
        foreach (var dialog in new Component[] { explore, location, newProject.transform.parent, newMasters.transform.parent, datePicker.transform.parent })
            dialog.gameObject.SetActive(false);

        // The 2D room editor's markers.
        roomEditor.wallMarkerGuide = Prefab<UIFollowPoint>("WallMarker");
        roomEditor.doorMarkerGuide = Prefab<UIFollowTarget>("DoorMarker");
        roomEditor.windowMarkerGuide = Prefab<UIFollowTarget>("WindowMarker");
        roomEditor.lightMarkerGuide = Prefab<UIFollowTarget>("LightMarker");
        roomEditor.wallScalePrefab = Prefab<RectTransform>("WallScale");
        PrefabChild<RectTransform>(roomEditor.wallScalePrefab, "LeftBorder");
        PrefabChild<RectTransform>(roomEditor.wallScalePrefab, "RightBorder");

        Listen(DORRATECState.InitializeRoomEdit3D, application.LoadSpec);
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
        return controller;
    }

    static void Login(Transform canvas, UIManager uiManager, RemoteDataService remoteDataService)
    {
        var login = Panel<UILoginManager>(canvas, "Login");
        // UIManager.ToggleLoginPanel hides the screen through its CanvasGroup.
        login.gameObject.AddComponent<CanvasGroup>();
        login.remoteDataService = remoteDataService;
        uiManager.loginManager = login;
        // The window that resizes between the login and sign-up forms shows the same forms.
        var window = Panel<UIQuickStartWindowController>(login.transform, "QuickStartWindow");
        login.uiQuickStartWindowController = window;
        window.uiLoginManager = login;
        window.loginPanel = login.loginPanel = Panel<RectTransform>(window.transform, "LoginPanel").gameObject;
        window.signupPanel = login.signUpPanel = Panel<RectTransform>(window.transform, "SignUpPanel").gameObject;
    }

    static UISpecSelectionManager SpecSelection(Transform canvas, DorratecApplication application)
    {
        var selection = Panel<UISpecSelectionManager>(canvas, "SpecSelection");
        selection.dorratecApplication = application;
        selection.maxItemsPerPage = 10;
        selection.specListItemPrefab = Prefab<UISpecSelection>("SpecListItem");
        selection.projectListItemPrefab = Prefab<UIProjectSelection>("ProjectListItem");
        selection.mastersListItemPrefab = Prefab<UIMastersSelection>("MastersListItem");
        selection.projectTabPrefab = Prefab<UIProjectSelectionTab>("ProjectTab", typeof(Toggle));
        // The specs list is the one shown first.
        selection.optionsToggleGroup = selection.gameObject.AddComponent<ToggleGroup>();
        selection.specsToggle = Panel<Toggle>(selection.transform, "SpecsToggle");
        selection.projectsToggle = Panel<Toggle>(selection.transform, "ProjectsToggle");
        selection.mastersToggle = Panel<Toggle>(selection.transform, "MastersToggle");
        selection.specsToggle.isOn = true;
        foreach (var toggle in new[] { selection.specsToggle, selection.projectsToggle, selection.mastersToggle })
            toggle.group = selection.optionsToggleGroup;
        selection.gameObject.SetActive(false);
        return selection;
    }

    static UIMySpecManager MySpec(Transform parent)
    {
        var mySpec = Panel<UIMySpecManager>(parent, "MySpec");
        mySpec.prefabUISpecDrawing = Prefab<UISpecDrawingController>("SpecDrawing");
        mySpec.prefabUIContainerSpecProduct = Prefab<UISpecProductsContainer>("SpecProductsContainer");
        mySpec.prefabUISpecProduct = Prefab<UISpecProductController>("SpecProduct");
        mySpec.prefabUIProductDivider = Prefab<RectTransform>("ProductDivider");
        return mySpec;
    }

    static UIProductDetailManager ProductDetail(Transform canvas, string name)
    {
        var card = Panel<UIProductDetailManager>(canvas, name);
        card.ui_prefab_ProductData = Prefab<UIProductDataController>("ProductData");
        return card;
    }

    static UITabsMaterialManager TabsMaterial(Transform parent, MaterialTileObject floorTile)
    {
        var tabs = Panel<UITabsMaterialManager>(parent, "TabsMaterial");
        tabs.materialTiles = new List<MaterialTileObject> { floorTile };
        tabs.prefabPaintsTile = Prefab<UIPaintSelector>("PaintTile", typeof(Image));
        tabs.prefabMaterialTile = Prefab<UITileSelector>("MaterialTile", typeof(Image));
        // The palette's tabs: white, gray, red, yellow, green, blue.
        var palette = tabs.paintColourPaletteManager = Panel<UIPaintColourPaletteManager>(tabs.transform, "PaintColourPalette");
        palette.paintTilePrefab = Prefab<UIPaintSelector>("PaletteTile", typeof(Image));
        palette.tabsColours = new List<Image>();
        palette.tabs = new List<Button>();
        foreach (var colour in new[] { "White", "Gray", "Red", "Yellow", "Green", "Blue" })
        {
            palette.tabs.Add(Panel<Button>(palette.transform, colour + "Tab"));
            palette.tabsColours.Add(palette.tabs[palette.tabs.Count - 1].gameObject.AddComponent<Image>());
        }
        return tabs;
    }

    // The floor material new rooms get (material id 0).
    static MaterialTileObject FloorTile()
    {
        var tile = ScriptableObject.CreateInstance<MaterialTileObject>();
        tile.name = tile.productTitle = "Floor Tiles";
        tile.materialId = 0;
        tile.materialTypes = MaterialTypes.Tiles;
        tile.tileMaterial = new Material(Shader.Find("HDRP/Lit")) { name = "Floor Tiles" };
        return tile;
    }

    // The room a spec starts with: 4 m by 3 m, 2.75 m high.
    static RoomDefinition DefaultRoom(MaterialTileObject floorTile)
    {
        var walls = new List<WallProperties>();
        foreach (var point in new[] { new Vector3(-2, 0, -1.5f), new Vector3(-2, 0, 1.5f), new Vector3(2, 0, 1.5f), new Vector3(2, 0, -1.5f) })
            walls.Add(new WallProperties(point, new List<float>(), new List<Color>(), new List<MaterialTileObject>(), new List<int>(), false, false,
                new List<GameObject>(), new List<string>(), new List<Vector3>()));
        return new RoomDefinition("Rectangular Room", walls, "1", Color.white, null, -1, floorTile, 0,
            0.15f, 2.75f, 0.1f, new List<RoomDefinition.CustomLight>());
    }

    // A mounting height's button: its label and the height it stands for.
    static GameObject MountPoint(string name)
    {
        var point = Prefab<OffsetHeightButton>(name);
        PrefabChild<TextMeshProUGUI>(point, "Label");
        return point;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    // A UI object under parent with the component.
    static T Panel<T>(Transform parent, string name) where T : Component
    {
        var panel = new GameObject(name, typeof(RectTransform));
        panel.transform.SetParent(parent, false);
        return panel.GetComponent<T>() ?? panel.AddComponent<T>();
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

    // A private serialised field, as the inspector sets it.
    static void Set(object component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);

    // A StateListener calling the handlers when the state is entered and left.
    static void Listen(DORRATECState state, UnityAction onEnter, UnityAction onExit = null)
    {
        var listener = new GameObject("On" + state).AddComponent<StateListener>();
        listener.State.Add(state);
        listener.OnStateEnter = new UnityEvent();
        listener.OnStateExit = new UnityEvent();
        if (onEnter != null) listener.OnStateEnter.AddListener(onEnter);
        if (onExit != null) listener.OnStateExit.AddListener(onExit);
    }
}
