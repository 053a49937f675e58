/*
 * Holds the white-label theme and serves colours and text from it. PopulateColorPalette stores a
 * custom palette and a default palette, starts a fresh colour cache and raises
 * OnColorPalletePopulated. GetColor then reads a colour by category and name from the custom
 * palette by reflection, falls back to the default palette when that throws, and caches the
 * result. The text properties return null, and SetWhiteLabelName returns its input unchanged,
 * until a theme with a title is set.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using TaltaTia.Remote.Types;

namespace DORRATEC {
    public class WhiteLabelConfig {
        private static WhiteLabel theme;
        private static ColorPaletteResult colorTheme;

        private static ColorPaletteResult defaultColorTheme;
        /// <summary>
        /// Cache of resolved colours keyed by category and name; it stays null until
        /// PopulateColorPalette runs, and ColorPaletteExists reports whether it has.
        /// </summary>
        private static Dictionary<(string, string), Color> colorPalette;
        public static Action OnColorPalletePopulated;

        #region Properties

        public static bool ColorPaletteExists {
            get { return colorPalette != null; }
        }

        public static string Title {
            get { return theme?.titleProps; }
        }

        public static string FooterCopyright {
            get { return theme?.footerCopyright; }
        }

        public static string FooterHomeLink {
            get { return theme?.footerHomeLink; }
        }
        
        public static string FooterPrivacyLink {
            get { return theme?.footerPrivacyLink; }
        }
        
        public static string FooterTermsLink {
            get { return theme?.footerTermsLink; }
        }

        #endregion
        
        #region Core

        public static void PopulateColorPalette(WhiteLabel theme, ColorPaletteResult defaultTheme) {
            defaultColorTheme = defaultTheme;
            WhiteLabelConfig.theme = theme;
            // A null theme leaves colorTheme null, so lookups fall back to the default palette.
            colorTheme = theme?.theme.palette;
            colorPalette = new Dictionary<(string, string), Color>();
            
            Debug.Log($"<color=cyan>Color palette Set</color>" +
                $"\n<b>Theme : </b>{JsonConvert.SerializeObject(theme)}" +
                $"\n<b>Default : </b>{JsonConvert.SerializeObject(defaultTheme)}");
            
            // Raised after the new state is stored, so handlers such as UITabsManager.Init read
            // the new palette.
            OnColorPalletePopulated?.Invoke();
        }

        public static Color GetColor(PaletteColor color) => GetColor((color.ColorCategory, color.ColorName));

        public static Color GetColor((string, string) colorRef) {
            // Before any palette is populated this returns new Color(), which is fully transparent
            // black.
            if (!ColorPaletteExists)
                return new Color();
            
            if (colorPalette.ContainsKey(colorRef)) {    
                return colorPalette[colorRef];
            }
            
            Color colorFromTheme;
            // Any exception from the custom palette, such as an unknown category or a missing
            // colour name, causes a retry with the default palette. An exception there reaches the
            // caller and nothing is cached.
            try {
                colorFromTheme = GetColorStringFromTheme(colorRef, colorTheme);
            }
            catch {
                colorFromTheme = GetColorStringFromTheme(colorRef, defaultColorTheme);
            }
            
            // Fallback colours are cached as well, so the custom palette is not tried again until
            // the palette is repopulated.
            colorPalette.Add(colorRef, colorFromTheme);
            return colorFromTheme;
        }
        
        /// <summary>
        /// Replaced in array order, so longer names come before the shorter names they contain;
        /// "GALVEFEN DORRATEC" must precede "DORRATEC" and "GALVEFEN".
        /// </summary>
        private static string[] dorratecNames = new[] { "GALVEFEN DORRATEC", "DORRATEC", "Visual Spec Builder", "GALVEFEN"};

        public static string SupportEmail = string.Empty;
       
        public static string SetWhiteLabelName(string originalText) {
            // Returns the input unchanged when Title or the text is null or empty; otherwise each
            // listed name found is replaced with Title.
            if (string.IsNullOrEmpty(Title) || string.IsNullOrEmpty(originalText))
                return originalText;

            string alteredText = originalText;
            for (int i = 0; i < dorratecNames.Length; i++) {
                if (alteredText.Contains(dorratecNames[i]))
                    alteredText = alteredText.Replace(dorratecNames[i], Title);
            }
            return alteredText;
        }

        #endregion

        #region Helpers

        private static Color GetColorStringFromTheme((string, string) colorRef, ColorPaletteResult theme) {
            var category = colorRef.Item1;
            var colorName = colorRef.Item2;

            // category must name a public field of ColorPaletteResult that holds a JObject, and
            // colorName is a key in that object.
            var val = typeof(ColorPaletteResult).GetField(category).GetValue(theme);

            var colorString = (string)((JObject)val)[colorName];
            return stringToColor(colorString);
        }

        /// <summary>
        /// Strings containing "#" go to Unity's HTML colour parser. For "rgb(255, 128, 0)" the last
        /// character is dropped, the text after the bracket is split on commas, and the result is
        /// about (1, 0.5, 0) with alpha 1. Any other string or component count gives new Color().
        /// </summary>
        private static Color stringToColor(string s) {
            if (s.Contains("#")) {
                ColorUtility.TryParseHtmlString(s, out var color);
                return color;
            }

            if (s.Contains("rgb")) {
                int i = s.IndexOf('(') + 1;
                var content = s.Substring(i, s.Length - (i + 1));
                var contentSplit = content.Split(',');
                Color color = new Color();
                // RGB values in the 0 to 255 range are scaled to the 0 to 1 range Color uses;
                // alpha is taken as already being in the 0 to 1 range.
                if (contentSplit.Length == 4)
                    color = new Color(float.Parse(contentSplit[0]) / 255f,
                        float.Parse(contentSplit[1]) / 255f,
                        float.Parse(contentSplit[2]) / 255f,
                        float.Parse(contentSplit[3]));
                else if (contentSplit.Length == 3)
                    color = new Color(float.Parse(contentSplit[0]) / 255f,
                        float.Parse(contentSplit[1]) / 255f,
                        float.Parse(contentSplit[2]) / 255f);

                return color;
            }

            return new Color();
        }

        #endregion
        
        #region Textures

        public static Texture2D logo;
        public static Texture2D logoWhite;

        #endregion
    }

}
