// Stand-in for TextMeshPro: TMP_InputField, text that raises onValueChanged when it changes (an integer field takes digits only), onSelect/onDeselect, and onSubmit/onEndEdit when editing ends (deselected, deactivated or Return pressed); nothing is typed into it.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Keeps text in one field that every setter passes through, and tracks focus with a flag, so
    /// onEndEdit fires once per focus: on deselect, on disable, or after onSubmit when Return is
    /// pressed. ActivateInputField focuses at once, where TextMeshPro waits for the next update.
    /// </summary>
    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private ContentType m_ContentType;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();

        [NonSerialized] private bool m_Focused;
        [NonSerialized] private int m_Caret;

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
        public SelectionEvent onDeselect { get => m_OnDeselect; set => m_OnDeselect = value; }

        public ContentType contentType
        {
            get => m_ContentType;
            set => m_ContentType = value;
        }

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        public int caretPosition
        {
            get => m_Caret;
            set => m_Caret = Mathf.Clamp(value, 0, m_Text.Length);
        }

        private void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            // An integer field takes digits and a leading minus: other characters typed are not
            // taken, and text of none of them leaves the field as it was.
            if (m_ContentType == ContentType.IntegerNumber && value.Length > 0)
            {
                var digits = new System.Text.StringBuilder();
                foreach (char c in value)
                    if (char.IsDigit(c) || (c == '-' && digits.Length == 0)) digits.Append(c);
                if (digits.Length == 0) return;
                value = digits.ToString();
            }
            if (m_Text == value) return;
            m_Text = value;
            if (m_Caret > m_Text.Length) m_Caret = m_Text.Length;
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }

        // Focus puts the caret at the end of the text.
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable() || m_Focused) return;
            m_Focused = true;
            m_Caret = m_Text.Length;
        }

        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            m_OnSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            m_OnDeselect.Invoke(m_Text);
            base.OnDeselect(eventData);
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        // Return on a focused field submits it and ends editing.
        protected virtual void LateUpdate()
        {
            if (!m_Focused || !Input.GetKeyDown(KeyCode.Return)) return;
            m_OnSubmit.Invoke(m_Text);
            DeactivateInputField();
        }
    }
}
