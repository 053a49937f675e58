// Stand-in for TextMeshPro: TMP_Dropdown, a list of options and the chosen index, which raises onValueChanged when it changes; no list is shown.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }

            public string text { get => m_Text; set => m_Text = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private int m_Value;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get => m_Options;
            set => m_Options = value ?? new List<OptionData>();
        }

        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        // An index into the options (0 while there are none).
        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        private void Set(int input, bool sendCallback)
        {
            // The clamped index is compared, so going from 2 to 5 with three options raises
            // nothing; TMP_Dropdown compares the raw input and raises 2, and while playing with no
            // options keeps its value instead of setting 0.
            int v = m_Options.Count == 0 ? 0 : Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (v == m_Value) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
        }

        public void AddOptions(List<string> options)
        {
            foreach (var text in options) m_Options.Add(new OptionData(text));
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }
    }
}
