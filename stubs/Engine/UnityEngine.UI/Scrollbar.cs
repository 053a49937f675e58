// Stand-in for UnityEngine.UI: Scrollbar, a value from 0 to 1 that raises onValueChanged when it changes; nothing scrolls.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] private float m_Value;
        [SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public ScrollEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_Value == v) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }
}
