// Stand-in for UnityEngine (core): Application, with the data folders of this machine, Quit telling the host, OpenURL logged and the log events.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }

    public enum SystemLanguage { English = 10, French = 14, Unknown = 42 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        static string s_PersistentDataPath;

        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("STANDIN_PERSISTENT_DATA");
                string path;
                if (!string.IsNullOrEmpty(env)) path = env;
                else
                {
                    if (s_PersistentDataPath == null)
                    {
                        var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        if (string.IsNullOrEmpty(root)) root = Path.Combine(Path.GetTempPath(), "standin-data");
                        s_PersistentDataPath = Path.Combine(root, companyName, productName);
                    }
                    path = s_PersistentDataPath;
                }
                try { Directory.CreateDirectory(path); } catch { }
                return path;
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        public static string temporaryCachePath
        {
            get
            {
                var path = Path.Combine(Path.GetTempPath(), companyName, productName);
                try { Directory.CreateDirectory(path); } catch { }
                return path;
            }
        }

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        public static bool isFocused => true;

        public static string version
        {
            get
            {
                var asm = Assembly.GetEntryAssembly();
                var v = asm?.GetName().Version;
                return v == null ? "1.0" : v.ToString();
            }
        }

        public static string productName
        {
            get
            {
                var asm = Assembly.GetEntryAssembly();
                return asm?.GetName().Name ?? "Program";
            }
        }

        public static string companyName => "DefaultCompany";

        public static string identifier => "com." + companyName + "." + productName;

        public static string unityVersion => "2021.3.0f1";

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; } = true;

        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static SystemLanguage systemLanguage
        {
            get
            {
                var lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                if (lang == "fr") return SystemLanguage.French;
                if (lang == "en" || lang == "iv") return SystemLanguage.English;
                return SystemLanguage.Unknown;
            }
        }

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            EngineHost.RequestQuit();
        }

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        internal static void RaiseQuitting()
        {
            try { quitting?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var threaded = logMessageReceivedThreaded;
            if (threaded != null)
                try { threaded(condition, stackTrace, type); } catch { }
            var handler = logMessageReceived;
            if (handler == null) return;
            if (MainThread.IsCurrent)
            {
                try { handler(condition, stackTrace, type); } catch { }
            }
            else MainThread.Post(() => { try { handler(condition, stackTrace, type); } catch { } });
        }
    }
}
