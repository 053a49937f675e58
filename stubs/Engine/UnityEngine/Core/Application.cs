// Stand-in for UnityEngine (core): Application, with the data folders of this machine, Quit telling the host and OpenURL logged.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }

    public enum SystemLanguage { English = 10, French = 14, Unknown = 42 }

    public static class Application
    {
        static string s_DefaultDataPath;

        // STANDIN_PERSISTENT_DATA, else a folder named after the program under the user's local data folder.
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("STANDIN_PERSISTENT_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    if (s_DefaultDataPath == null)
                    {
                        var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        if (string.IsNullOrEmpty(root)) root = Path.GetTempPath();
                        var program = Assembly.GetEntryAssembly()?.GetName().Name ?? "Program";
                        s_DefaultDataPath = Path.Combine(root, program);
                    }
                    path = s_DefaultDataPath;
                }
                try { Directory.CreateDirectory(path); } catch (Exception) { }
                return path;
            }
        }

        // StreamingAssets beside the program.
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only French and English are recognised, the invariant culture ("iv") counting as
                // English; any other language gives Unknown, where Unity would name it.
                var lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                if (lang == "fr") return SystemLanguage.French;
                if (lang == "en" || lang == "iv") return SystemLanguage.English;
                return SystemLanguage.Unknown;
            }
        }

        public static void Quit() => EngineHost.RequestQuit();

        /// <summary>
        /// Only logs the address; Unity's OpenURL opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
    }
}
