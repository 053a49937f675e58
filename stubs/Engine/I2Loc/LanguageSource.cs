// Stand-in for I2 Localization: a language source (languages and terms with one translation per language, read from I2's spreadsheet layout) and the asset that holds one; loaded sources translate terms.
using System;
using System.Collections.Generic;
using System.Text;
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
            // Every source built here, each LanguageSourceAsset's included, joins
            // LocalizationManager.Sources as soon as it is constructed; in I2 a source is
            // registered when it is loaded, not by its constructor.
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

        // Reads I2's spreadsheet layout: a header row Key, Type, Desc and a column per language
        // (named by it), then a row per term with its translations.
        internal void ImportCsv(string csv)
        {
            var rows = ReadCsv(csv);
            if (rows.Count == 0)
                return;
            var columns = new List<int>();
            for (int c = 1; c < rows[0].Count; c++)
                if (rows[0][c] != "Type" && rows[0][c] != "Desc")
                {
                    columns.Add(c);
                    mLanguages.Add(new LanguageData { Name = rows[0][c] });
                }
            for (int r = 1; r < rows.Count; r++)
            {
                if (string.IsNullOrEmpty(rows[r][0]))
                    continue;
                var data = AddTerm(rows[r][0]);
                for (int i = 0; i < columns.Count; i++)
                    if (columns[i] < rows[r].Count)
                        data.SetTranslation(i, rows[r][columns[i]]);
            }
        }

        // CSV rows: fields split on commas, a quoted field may hold commas, quotes ("") and line ends.
        static List<List<string>> ReadCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        field.Append(text[++i]);
                    else
                        quoted = false;
                }
                else if (c == '"')
                    quoted = true;
                else if (c == ',' || c == '\n')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    if (c == '\n')
                    {
                        rows.Add(row);
                        row = new List<string>();
                    }
                }
                else if (c != '\r')
                    field.Append(c);
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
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
