/*
 * Static helpers for reading and writing objects as JSON files through Unity's JsonUtility, and
 * for comparing strings without regard to case.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace TaltaTia
{
    public static class Utility
    {
        public static T FromJsonFile<T>(string filePath) where T : new()
        {
            TextReader reader = null;
            // The finally block closes the reader even when reading or parsing throws.
            try
            {
                reader = new StreamReader(filePath);
                return UnityEngine.JsonUtility.FromJson<T>(reader.ReadToEnd()); // this is required because we have wrapped our json in a Root object
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        public static void ToJsonFile<T>(string filePath, T objectToWrite, bool append = false) where T : new()
        {
            TextWriter writer = null;
            try
            {
                // Serializing before opening the writer means a serialization failure leaves the
                // file untouched. Once the writer is opened without append, the file is
                // overwritten.
                var objectToJson = UnityEngine.JsonUtility.ToJson(objectToWrite, prettyPrint: true); // this is required because we have wrapped our json in a Root object
                writer = new StreamWriter(filePath, append);
                writer.Write(objectToJson);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }

        /// <summary>
        /// Extension method whose default comparison is culture-aware and ignores case. An empty
        /// value returns true, because IndexOf finds it at position 0.
        /// </summary>
        public static bool CaseInsensitiveContains(this string text, string value, StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase)
        {
            return text.IndexOf(value, stringComparison) >= 0;
        }

        /// <summary>
        /// Lowercases both strings with the current culture before comparing them. A null in either
        /// argument throws.
        /// </summary>
        public static bool CaseInsensitiveMatches(string text1, string text2)
        {
            return text1.ToLower() == text2.ToLower();
        }
    }
}
