/// <summary>
/// Shared application types: a property-change callback taking a sender and a property name, an
/// interface for switching an object between its normal and cutout-ready material, and enums for
/// app state, image quality, environment, camera shots, decor and mounting. DORRATECState and
/// MountType group their members into numbered blocks.
/// </summary>
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
public interface ICutoutObject
{
    void SwapToCutoutReadyMaterial();
    void SwapToNormalMaterial();
}

/// <summary>
/// Each screen group starts at a multiple of ten and unnamed members count on by one, so LoginTab
/// is 11, ForgotPassword is 13 and InitializeRoomEdit3D is 31. A block holds ten values before it
/// reaches the next one.
/// </summary>
public enum DORRATECState {
    Init,
    UpdateDialogue,

    Login = 10,
    LoginTab,
    SignUpTab,
    ForgotPassword,

    SpecSelection = 20,
    SpecSelectionMain,
    UserSettingsMenu,

    RoomEdit3D = 30,
    InitializeRoomEdit3D,
    RoomEdit2D = 40,

    DownloadPanel = 50,
    EcommerceSummary = 51,

    DrawingEditor = 60,
    InitializeDrawingEditor = 61,

    TakeScreenshot = 70,

    FirstPersonView = 80,
    VRView = 90,
    QuickStart = 100,
    ExploreDorratecNavigation=110,
    CreateMySpace=120
}

public enum DORRATECImageType
{
    Standard,
    UHD,
    pano
}

public enum ENVIRONMENT {
    NONE,
    dev,
    uat,
    hotfix,
    beta,
    prod,
    DataQA
}

public enum ShotTypes {
    ProductZoom = 0,
    MainCameraFade,
    CenterRoomRotation,
    DollyCart,
    TrackedDollyCart,
    ExitPresentationView
}

enum FaucetType {
    NONE,
    IN_4_CENTERSET_HORIZONTAL,
    IN_8_CENTERSET_VERTICAL
}

public enum WALL_DECOR_TYPE {
    Door,
    Window,
    Light,
    Window01,
    Window02
}

enum OldMountType
{
    FREESTANDING, ATTACH, WALL_BASIN, FLOOR_AND_WALL_BASIN
}

/// <summary>
/// TopSpud is 0x3000 and BackSpud is 0x4000, while WallMount and CeilingMount sit one above
/// WallHung and CeilingHung.
/// </summary>
public enum MountType
{
    Default                     = 0x0,
    FloorMount                  = 0x1000,
    WallHung                    = 0x2000,
    WallMount                   = 0x2001,           
    TopSpud                     = 0x3000 + 0x0000,  //- for [Faucet | Pillar Tap | Tub Spout : 3xxx ]
    BackSpud                    = 0x3000 + 0x1000,
    DropIn                      = 0x5000,
    Undermount                  = 0x6000,           //- for [  Sink/Bath: 6xxx ]
    Topmount                    = 0x7000,           //- for [  Sink/Bath: 7xxx ]
    Countertop                  = 0x8000,           //- for [  Sink/Bath: 8xxx ]
    UnderCounter                = 0x9000,           // [  Sink/Bath: 9xxx ]
    AboveCounter                = 0x10000,
    CeilingHung                 = 0x11000,          
    CeilingMount                = 0x11001,          
    FloorAnchored               = 0x12000
}
