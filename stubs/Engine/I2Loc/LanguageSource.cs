// Stand-in for I2 Localization: a language source (languages and terms with one translation per language) and the asset that holds one; loaded sources translate terms.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageSourceAsset : ScriptableObject
    {
        public LanguageSourceData mSource = new LanguageSourceData();
    }

    [Serializable]
    internal class LanguageData
    {
        internal string Name;
        internal string Code;
    }

    [Serializable]
    public class TermData
    {
        internal string Term;
        internal string[] Languages = new string[0];

        public void SetTranslation(int idx, string translation)
        {
            if (idx < 0)
                return;
            if (idx >= Languages.Length)
                Array.Resize(ref Languages, idx + 1);
            Languages[idx] = translation;
        }
    }

    [Serializable]
    public class LanguageSourceData
    {
        internal List<LanguageData> mLanguages = new List<LanguageData>();
        internal List<TermData> mTerms = new List<TermData>();

        readonly Dictionary<string, TermData> m_Dictionary = new Dictionary<string, TermData>();

        public LanguageSourceData()
        {
            LocalizationManager.Sources.Add(this);
        }

        public bool ContainsTerm(string term)
        {
            return GetTermData(term) != null;
        }

        public TermData AddTerm(string term)
        {
            var data = GetTermData(term);
            if (data != null)
                return data;
            data = new TermData { Term = term, Languages = new string[mLanguages.Count] };
            mTerms.Add(data);
            m_Dictionary[term] = data;
            return data;
        }

        public void UpdateDictionary()
        {
            m_Dictionary.Clear();
            foreach (var data in mTerms)
                if (data != null && !string.IsNullOrEmpty(data.Term))
                    m_Dictionary[data.Term] = data;
        }

        TermData GetTermData(string term)
        {
            if (string.IsNullOrEmpty(term))
                return null;
            if (m_Dictionary.TryGetValue(term, out var data))
                return data;
            data = mTerms.Find(t => t != null && t.Term == term);
            if (data != null)
                m_Dictionary[term] = data;
            return data;
        }

        internal List<string> GetTermsList()
        {
            var terms = new List<string>();
            foreach (var data in mTerms)
                if (data != null && !string.IsNullOrEmpty(data.Term))
                    terms.Add(data.Term);
            return terms;
        }

        internal bool TryGetTranslation(string term, string language, out string translation)
        {
            translation = null;
            int index = mLanguages.FindIndex(l => l != null && (l.Name == language || l.Code == language));
            var data = GetTermData(term);
            if (index < 0 || data == null || index >= data.Languages.Length || string.IsNullOrEmpty(data.Languages[index]))
                return false;
            translation = data.Languages[index];
            return true;
        }
    }
}
