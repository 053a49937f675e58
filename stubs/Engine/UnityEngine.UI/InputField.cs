// Stand-in for UnityEngine.UI: InputField, text that raises onValueChanged when it changes, and onSubmit/onEndEdit when editing ends (deselected, deactivated or Return pressed); nothing is typed into it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();

        [NonSerialized] private bool m_Focused;

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable()) m_Focused = true;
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
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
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
            // Only Return submits here, whatever the line type; InputField also takes keypad
            // Enter, and a multi-line field set to take new lines inserts one instead.
            if (!m_Focused || !Input.GetKeyDown(KeyCode.Return)) return;
            m_OnSubmit.Invoke(m_Text);
            DeactivateInputField();
        }
    }
}
