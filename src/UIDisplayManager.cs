/// <summary>
/// Values the UI passes on the scene's input events.
/// </summary>
public static class UIDisplayManager
{
    /// <summary>
    /// The mouse button of a click that closes every open window and deselects (the right button,
    /// as EventManager.RightClick raises it).
    /// </summary>
    public const int CloseAllWindows = 1;
}
