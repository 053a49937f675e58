// Stand-in for the Unity engine: PlayerPrefs, int, float and string preferences kept in a JSON file in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    // The file is PlayerPrefs.json, one JSON object: ints as integers, floats as decimals, strings as strings.
    // Every change is written through at once; Save writes too. The file is read again when persistentDataPath changes.
    public class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";

        /// <summary>
        /// The lock lets any thread call these methods, whereas Unity accepts PlayerPrefs calls
        /// only on the main thread.
        /// </summary>
        static readonly object s_Lock = new object();
        static string s_LoadedPath;
        static Dictionary<string, object> s_Values = new Dictionary<string, object>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        // Loads the file of the current persistentDataPath if it isn't the one in memory. Call under s_Lock.
        static void EnsureLoaded()
        {
            string path = FilePath;
            if (path == s_LoadedPath) return;
            s_LoadedPath = path;
            s_Values = new Dictionary<string, object>();
            if (!File.Exists(path)) return;
            try
            {
                JObject root = JObject.Parse(File.ReadAllText(path));
                foreach (KeyValuePair<string, JToken> entry in root)
                {
                    switch (entry.Value.Type)
                    {
                        case JTokenType.Integer: s_Values[entry.Key] = entry.Value.Value<int>(); break;
                        case JTokenType.Float: s_Values[entry.Key] = entry.Value.Value<float>(); break;
                        case JTokenType.String: s_Values[entry.Key] = entry.Value.Value<string>(); break;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
            }
        }

        static void Write()
        {
            JObject root = new JObject();
            foreach (KeyValuePair<string, object> entry in s_Values)
            {
                if (entry.Value is int i) root[entry.Key] = i;
                else if (entry.Value is float f) root[entry.Key] = new JValue(double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
                else root[entry.Key] = (string)entry.Value;
            }
            string path = FilePath;
            string temp = path + ".tmp";
            File.WriteAllText(temp, root.ToString(Formatting.Indented));
            File.Move(temp, path, true);
            s_LoadedPath = path;
        }

        static void Set(string key, object value)
        {
            lock (s_Lock)
            {
                EnsureLoaded();
                s_Values[key] = value;
                // Each Set rewrites the whole file at once, unlike Unity, which keeps changes in
                // memory until Save or application quit.
                Write();
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (s_Lock)
            {
                EnsureLoaded();
                object value;
                if (key != null && s_Values.TryGetValue(key, out value) && value is T typed) return typed;
                return defaultValue;
            }
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static int GetInt(string key) { return Get(key, 0); }

        /// <summary>
        /// This stub has no GetFloat to read the value back, unlike Unity, which has GetFloat(key)
        /// and GetFloat(key, defaultValue).
        /// </summary>
        public static void SetFloat(string key, float value) { Set(key, value); }

        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                EnsureLoaded();
                return key != null && s_Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                EnsureLoaded();
                if (key != null && s_Values.Remove(key)) Write();
            }
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                EnsureLoaded();
                Write();
            }
        }
    }
}
