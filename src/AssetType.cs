/*
 * Asset type codes where each base type sits on a multiple of 0x1000 and related variants take the
 * next low values, such as Diverter at 0x23001 beside DiverterTrim at 0x23000. Clearing the low 12
 * bits of a variant with value & ~0xFFF gives its base member's value, so 0x30002 & ~0xFFF is
 * 0x30000, BalanceTrim.
 */
using System;
using Object = System.Object;

public enum AssetType {
    Unknown = 0,
    Bathtub = 0x1000,
    Basin = 0x2000,
    Faucet = 0x3000,
    FlushValve = 0x4000,
    Toilet = 0x5000,
    Urinal = 0x7000,
    BathShower = 0x8000,
    
    Supply = 0x9000,
    
    Sink = 0x10000,
    PotFiller = 0x11000,

    PillarTap = 0x12000,
    TubFiller = 0x13000,
    ShowerBase = 0x14000,
    MopSink = 0x15000,

    Mirror = 0x16000,
    RobeHook = 0x17000,
    TowelRing = 0x18000,
    TowelBar = 0x19000,
    ToiletPaperHolder = 0x20000,
    SoapDispenser = 0x21000,
    TubSpout = 0x22000,
    DiverterTrim = 0x23000,
    /// <summary>
    /// One above DiverterTrim, the same +1 pattern that TrimKit, ShowerSystem, BathMixer,
    /// ShowerRail, WallPlate and Plug use beside their base members.
    /// </summary>
    Diverter = 0x23001/* diverter trimset*/,
    ValveTrim = 0x24000,
    GrabBar = 0x25000,
    TrimSet = 0x26000,
    TrimKit = 0x26001,
    ShowerSet = 0x27000,
    ShowerSystem = 0x27001,
    HandShower = 0x28000,
    BathCombination = 0x29000,
    BathMixer = 0x29001/* bathCombination trimset*/,
    /// <summary>
    /// BalanceTrim heads a block of four, with 0x30001 to 0x30003 under it, the largest group of
    /// variants in the enum.
    /// </summary>
    BalanceTrim = 0x30000,
    DiverterBalanceTrim = 0x30001/*diverter balance trimset*/,
    ThermostaticTrim = 0x30002/*ThermostaticTrim one lever two knobs balance tripmset*/,
    ControlTrim = 0x30003/*ControlTriimset tap mounted 1 knob controlset*/,
    ShowerBar = 0x31000,
    ShowerRail = 0x31001/*PracticalAccessories/showerbar*/,
    SlideBar = 0x31002,
    Showerhead = 0x32000,
    ShowerArm = 0x33000,
    BodySpray = 0x34000,
    SoapDish = 0x35000,
    ToiletBrush = 0x36000,
    TumblerHolder = 0x37000,
    Shelf = 0x38000,
    TowelRack = 0x39000,
    CornerShelf = 0x40000,
    Actuator = 0x41000,
    WallPlate = 0x41001/*actuator*/,
    AccessoriesSet = 0x42000,

    Drain = 0x43000,
    DrainGrid = 0x44000,
    DrainGridOffset = 0x45000,
    Plug = 0x45001/*drainGridOffset*/,
    DrainOffsetLift = 0x46000,
    PTrap = 0x47000,
    BasketStrainer = 0x48000,
    FlatGridStrainer = 0x49000,
    StrainerOffset = 0x50000,
    ProWrap = 0x51000,
    SupplyHeavy = 0x52000,
    
    Partition = 0x53000,
    UrinalScreen = 0x54000,
    
    ToiletSeat = 0x55000,
    Seat = 0x56000,
    
    ShowerDoor = 0x57000,
}
