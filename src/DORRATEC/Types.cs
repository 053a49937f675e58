/// <summary>
/// Plain enums for materials, cutout shapes, generic categories, layers and palette colour keys.
/// Only Layer pins explicit numbers, and the others take 0, 1, 2 and so on by declaration order, so
/// inserting a member shifts every later value.
/// </summary>
public enum MaterialTypes {
    Marble,
    Brick,
    Wood,
    Tiles,
    Other
}
public enum CutoutType
{
    square, circle
}

namespace DORRATEC{
    public enum GenericType
    {
        COUNTERS,
        DECOR,
        MISC,
        LAB,
        KITCHEN
    }
    /// <summary>
    /// Uses the explicit numbers 0 and 10 to 21, so 1 to 9 have no member and casting such an int
    /// gives an unnamed Layer.
    /// </summary>
    public enum Layer {
        DEFAULT = 0,
        FLOOR = 10,
        WALL = 11,
        PRODUCT = 12,
        DRAWING = 13,
        CEILING = 14,
        PLAYER = 15,
        GIZMO = 16,
        OVER_UI = 17,
        SEE_THROUGH = 18,
        Mask = 19,
        RoomWithCutout = 20,
        RoomWithNoCutout = 21
    }
    public enum PaletteSchema
    {
        primary100,
        primaryContrastText,
        primaryDark,
        primaryLight,
        primaryMain,
        primaryTextDisabled,
        PrimaryTextHighEmphais,
        PrimaryTextMediumEmphais,
        secondary200,
        secondary300,
        secondary600,
        secondary700,
        secondary800,
        secondary900,
        secondaryMain,
        secondaryTextDisabled,
        secondaryTextHighEmphais,
        secondaryTextMediumEmphais,
        surfaceDark,
        surfaceLight,
        textError,
        textPrimary,
        textSecondary,
        dorratecStandaloneCamera,
        dorratecWebglCamera
    }
}
