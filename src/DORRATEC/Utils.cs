/*
 * Static helpers for unit conversion, angle and string comparison, string editing and escaping,
 * material tiling, texture capture and saving, quality level lookup and time conversion. Except
 * for ConvertGMTTimeToLocal, each method works only on its arguments and constants. The cached
 * utcOffset is filled by GetUTCOffset and read by ConvertGMTTimeToLocal; until GetUTCOffset runs,
 * the offset is zero.
 */
using System;
using System.IO;
using UnityEngine;
using DORRATEC.NetworkService;

namespace DORRATEC {
    public static class Utils {
        //Assets size
        public static readonly Vector3 VECTOR3_MAX = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

        #region ValuesConversion

        /// <summary>
        /// Converts a measurement in inches to metres.
        /// </summary>
        /// <param name="inches"></param>
        /// <returns></returns>
        public static float InchToMetre(float inches) {
            return inches * 0.0254f;
        }

        public static float InchToFeet(float inches) {
            // 0.083333 approximates 1/12, so 24 inches gives 1.999992 feet rather than exactly 2.
            return inches * 0.083333f;
        }

        public static float FootToMetre(float feet) {
            return feet * 0.3048f;
        }

        public static void MetreToFootAndInch(float metres, out int inches, out int feet) {
            // Rounds to whole inches before splitting: 1 metre is 39.37 inches, which rounds to 39
            // and gives 3 feet 3 inches. Negative input gives negative parts because % keeps the
            // sign of the dividend, so -1 metre gives -3 feet -3 inches.
            int totalInches = Mathf.RoundToInt(metres * 39.37f);
            inches = totalInches % 12;
            feet = (totalInches - inches) / 12;
        }

        public static float FootAndInchToMetre(float feet, float inches) {
            return inches * 0.0254f + feet * 0.3048f;
        }

        #endregion


        /// <summary>
        /// Each axis must differ by less than ANGLE_EQUAL_TRESHOLD; values are compared as plain
        /// numbers, so 0 and 360 degrees count as different.
        /// </summary>
        public static bool AnglesAreEqual(Vector3 angle1, Vector3 angle2) {
            return Mathf.Abs(angle1.x - angle2.x) < ANGLE_EQUAL_TRESHOLD && Mathf.Abs(angle1.y - angle2.y) < ANGLE_EQUAL_TRESHOLD && Mathf.Abs(angle1.z - angle2.z) < ANGLE_EQUAL_TRESHOLD;
        }

        private static readonly float ANGLE_EQUAL_TRESHOLD = 0.001f;
        public enum DorratecSupportedImageFormat {
            PNG, JPG, TIFF, PDF
        }
        
        /// <summary>
        /// Copies the quad's x and y local scale into the texture tiling, so a quad scaled 2 by 3
        /// repeats its texture 2 by 3 times. Reading renderer.material gives this renderer its own
        /// material instance. Returns false when there is no object or no MeshRenderer.
        /// </summary>
        public static bool FitQuadTextureScale(GameObject quad) {
            if (quad == null)
                return false;

            var renderer = quad.GetComponent<MeshRenderer>();
            if (renderer == null)
                return false;

            Vector2 quadScale = quad.transform.localScale;
            renderer.material.SetTextureScale("_MainTex", quadScale);
            renderer.material.SetTextureScale("_DetailAlbedoMap", quadScale);

            return true;
        }
        
        public static bool SetRendererMaterialTileScale(GameObject go, Vector2 tileScale) {
            if (go == null)
                return false;

            var renderer = go.GetComponent<MeshRenderer>();
            if (renderer == null)
                return false;
            
            renderer.material.SetTextureScale("_BaseColorMap", tileScale);
            renderer.material.SetTextureScale("_DetailAlbedoMap", tileScale);

            return true;
        }

        /// <summary>
        /// Null, empty or short enough strings come back unchanged; longer ones are cut and get
        /// "..." appended, so "abcdefg" with 5 becomes "abcde...", which is eight characters.
        /// </summary>
        public static string TruncateString(string str, int maxLength) {
            if (string.IsNullOrEmpty(str) || str.Length <= maxLength) {
                return str;
            }
            return str.Substring(0, maxLength) + "...";
        }

        public static void SaveTextureToFile(Texture2D texture, string fullpath, DorratecSupportedImageFormat format = DorratecSupportedImageFormat.PNG) {
            byte[] bytes;
            string extension;

            // TIFF and PDF have no case of their own and fall through to the default, so they are
            // written as PNG.
            switch (format) {
                case DorratecSupportedImageFormat.PNG:
                default:
                    bytes = texture.EncodeToPNG();
                    extension = ".png";
                    break;
                case DorratecSupportedImageFormat.JPG:
                    bytes = texture.EncodeToJPG();
                    extension = ".jpg";
                    break;
            }

            try {
                // The extension is appended to fullpath, so a path already ending in .png becomes
                // .png.png; write failures are only logged as a warning.
                File.WriteAllBytes(fullpath + extension, bytes);
            } catch (Exception e) {
                Debug.LogWarning(e);
            }
        }

        public static void EnsureDirectoryExists(string directory) {
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
        }

        /// <summary>
        /// Matches exactly and case-sensitively; true also applies the level's expensive changes.
        /// </summary>
        public static void SetQualityByName(string qlevel) {
            string[] names = QualitySettings.names;
            for (int i = 0; i < names.Length; i++) {
                if (qlevel == names[i]) {
                    QualitySettings.SetQualityLevel(i, true);
                    return;
                }
            }
            Debug.LogWarning("<color=red> Specified quality level doesn't exist!</color>");
        }

        /// <summary>
        /// Returns names[qLevel] for a valid index; otherwise logs a warning and returns null.
        /// </summary>
        public static string GetQualityName(int qLevel) {
            string[] names = QualitySettings.names;
            for (int i = 0; i < names.Length; i++) {
                if (qLevel == i) {
                    return names[i];
                }
            }
            Debug.LogWarning("<color=red> Specified quality level doesn't exist!</color>");
            return null;
        }

        /// <summary>
        /// ReadPixels reads from the active render texture, so the source is made active for the
        /// copy and the previous one is restored afterwards. RGB24 drops alpha.
        /// </summary>
        public static Texture2D ToTexture2D(RenderTexture renderTexture) {
            Texture2D tex = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
            RenderTexture currentActiveRT = RenderTexture.active;
            RenderTexture.active = renderTexture;
            tex.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            tex.Apply();
            RenderTexture.active = currentActiveRT;
            return tex;
        }

        /// <summary>
        /// Every later character in charsToTreatAsSame is replaced by the first, and both strings
        /// are lowercased. With "_-", "A-B" and "a_b" both become "a_b" and match. Lowercasing
        /// happens inside the loop, so with fewer than two characters the strings are compared
        /// exactly as given.
        /// </summary>
        public static bool CompareStrings(string s1, string s2, string charsToTreatAsSame) {
            char[] charsInInput = charsToTreatAsSame.ToCharArray();
            for (int i = 1; i < charsInInput.Length; i++) {
                s1 = s1.Replace(charsInInput[i], charsInInput[0]).ToLowerInvariant();
                s2 = s2.Replace(charsInInput[i], charsInInput[0]).ToLowerInvariant();
            }
            return s1 == s2;
        }

        /// <summary>
        /// Replaces a certain string character in the string and returns the updated string. Indicates if replacing took place.
        /// </summary>
        /// <param name="mainString">The main string</param>
        /// <param name="oldChar">The char to look for</param>
        /// <param name="newChar">The char to replace with</param>
        /// <param name="nthOccurrence">What nth occurrence of the char you want to replace</param>
        /// <param name="alteredString">The altered base string that you pass in, will be out with the new string</param>
        /// <returns></returns>
        public static bool ReplaceChar(string mainString, char oldChar, char newChar, int nthOccurrence, out string alteredString) {
            bool replaced = false;
            int strLength = mainString.Length;
            char[] charArray = mainString.ToCharArray();
            int numberOfOccurrences = 0;
            // For each position, holds the occurrence number of oldChar there (0, 1, ...) or -1
            // for any other character.
            int[] occurrence_indices = new int[strLength];
            for (int i = 0; i < strLength; i++) {
                if (mainString[i] == oldChar) {
                    occurrence_indices[i] = numberOfOccurrences++;
                }
                else {
                    occurrence_indices[i] = -1;
                }
            }
            if (numberOfOccurrences == 0) {
                alteredString = mainString;
                return false;
            }
            // A valid nthOccurrence runs from minus the count to count minus one. Out of range
            // gives a null string and false; no occurrence at all gives back the original string.
            if (nthOccurrence < -numberOfOccurrences || nthOccurrence > numberOfOccurrences - 1) {
                alteredString = null;
                return false;
            }
            // Maps a negative index to a count from the end: in "a.b.c" the count of '.' is 2, so
            // -1 becomes (2 - 1) % 2 = 1, the last dot, and with '_' the result is "a.b_c".
            nthOccurrence = (numberOfOccurrences + nthOccurrence) % numberOfOccurrences;
            for (int i = 0; i < strLength; i++) {
                if (occurrence_indices[i] == nthOccurrence) {
                    charArray[i] = newChar;
                    replaced = true;
                }
            }
            alteredString = new string(charArray);
            return replaced;
        }

        private static char[] incompatibleChars = new char[]{'\\', '"'};
        private static string replaceIncompatiblecharsPlaceholderString = "&#)##^(%$";
        /// <summary>
        /// Puts a backslash before each backslash and double quote, so say "hi" becomes say \"hi\".
        /// An existing double backslash is swapped for the marker string first and then restored,
        /// so it stays two characters instead of becoming four. Only characters present in
        /// originalString are processed.
        /// </summary>
        public static string FixIncompatibleChars(string originalString) {
            string alteredString = originalString;
            for (int i = 0; i < incompatibleChars.Length; i++) {
                if (originalString.Contains(incompatibleChars[i].ToString())) {
                    alteredString = alteredString.Replace(@"\" + incompatibleChars[i].ToString(), replaceIncompatiblecharsPlaceholderString);
                    alteredString = alteredString.Replace(incompatibleChars[i].ToString(), @"\" + incompatibleChars[i].ToString());
                    alteredString = alteredString.Replace(replaceIncompatiblecharsPlaceholderString, @"\" + incompatibleChars[i].ToString());
                }
            }
            
            return alteredString;
        }

        private static TimeSpan utcOffset;

        public static void GetUTCOffset() {
            // Captures the offset at the current moment; DorratecApplication.Awake calls this once
            // at startup.
            utcOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
        }

        public static DateTime ConvertGMTTimeToLocal(DateTime timeToConvert) {
            // Adds the cached offset, so 12:00 with a +02:00 offset gives 14:00; the DateTime Kind
            // is left as it was.
            return timeToConvert.Add(utcOffset);
        }

        /// <summary>
        /// Comapres with the possibliity to be caseAgnostic
        /// </summary>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <param name="isCaseSensitive"></param>
        /// <returns></returns>
        public static bool IsEqual(string str1, string str2, bool isCaseSensitive = true) {
            // In case-insensitive mode null and empty both count as empty, so IsEqual(null, "",
            // false) is true while IsEqual(null, "") is false.
            if (!isCaseSensitive) {
                str1 = string.IsNullOrEmpty(str1) ? string.Empty : str1.ToLowerInvariant();
                str2 = string.IsNullOrEmpty(str2) ? string.Empty : str2.ToLowerInvariant();
            }

            return str1 == str2;
        }
    }
}
