// Stand-in for UnityEngine.UI: Slider, a value kept within minValue..maxValue (whole numbers if asked) that raises onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public float minValue
        {
            get => m_MinValue;
            set
            {
                if (m_MinValue == value) return;
                m_MinValue = value;
                Set(m_Value, true);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                if (m_MaxValue == value) return;
                m_MaxValue = value;
                Set(m_Value, true);
            }
        }

        public bool wholeNumbers
        {
            get => m_WholeNumbers;
            set
            {
                if (m_WholeNumbers == value) return;
                m_WholeNumbers = value;
                Set(m_Value, true);
            }
        }

        public float value
        {
            get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        /// <summary>
        /// Unlike Unity's Slider, which also moves its fill and handle rects when the value
        /// changes, this stub only stores the clamped, rounded value and raises onValueChanged.
        /// </summary>
        private void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }
}
