// Stand-in for UnityEngine (Screen and Cursor): a fixed 1920x1080 screen whose resolution and mode are held; the cursor's state is held.
namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        Windowed,
    }

    public static class Screen
    {
        static int screenWidth = 1920;
        static int screenHeight = 1080;

        public static int width => screenWidth;
        public static int height => screenHeight;

        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            screenWidth = width;
            screenHeight = height;
            fullScreenMode = fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
    }

    public enum CursorMode
    {
        Auto,
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode = CursorMode.Auto)
        {
        }
    }
}
