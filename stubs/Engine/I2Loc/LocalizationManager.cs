// Stand-in for I2 Localization: the language manager; it loads the global language source (I2Languages.csv in StreamingAssets) as I2 loads its asset at start; a term that no loaded source translates reads as the term, and a language change re-localizes every enabled Localize.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static string s_CurrentLanguage = "English";

        // Sources loaded so far (each LanguageSourceData adds itself when made).
        internal static readonly List<LanguageSourceData> Sources = new List<LanguageSourceData>();

        // The global language source, loaded on the manager's first use.
        static LocalizationManager()
        {
            string path = Path.Combine(Application.streamingAssetsPath, "I2Languages.csv");
            if (File.Exists(path))
                new LanguageSourceData().ImportCsv(File.ReadAllText(path));
        }

        public delegate void OnLanguageChangeHandler();

        public static event OnLanguageChangeHandler OnLanguageChange;

        public static string CurrentLanguage
        {
            get { return s_CurrentLanguage; }
            set
            {
                if (string.IsNullOrEmpty(value) || value == s_CurrentLanguage)
                    return;
                s_CurrentLanguage = value;
                LocalizeAll();
            }
        }

        static void LocalizeAll()
        {
            foreach (var localize in Localize.Enabled.ToArray())
                if (localize != null)
                    localize.OnLocalize(true);
            OnLanguageChange?.Invoke();
        }

        public static List<string> GetTermsList()
        {
            var terms = new List<string>();
            foreach (var source in Sources)
                foreach (var term in source.GetTermsList())
                    if (!terms.Contains(term))
                        terms.Add(term);
            return terms;
        }

        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null, bool allowLocalizedParameters = true)
        {
            return TryGetTranslation(Term, out string translation, overrideLanguage) ? translation : Term;
        }

        internal static bool TryGetTranslation(string term, out string translation, string overrideLanguage = null)
        {
            translation = null;
            if (string.IsNullOrEmpty(term))
                return false;
            string language = overrideLanguage ?? s_CurrentLanguage;
            foreach (var source in Sources)
                if (source.TryGetTranslation(term, language, out translation))
                    return true;
            return false;
        }

        // The text shown for a term: its translation, else the term itself.
        internal static string TextFor(string term)
        {
            return TryGetTranslation(term, out string translation) ? translation : term;
        }
    }
}
