// Stand-in for UnityEngine.UI: Toggle and ToggleGroup; isOn raises onValueChanged when it changes, and a group keeps one toggle on.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        // Left as the scene builder sets it (the scene-load rule is for the project's fields).
        private ToggleGroup m_Group;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        public ToggleGroup group
        {
            get => m_Group;
            set => SetGroup(value, true);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetGroup(m_Group, false);
        }

        protected override void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            base.OnDisable();
        }

        // An active toggle belongs to its group's list; joining while on turns the others off.
        private void SetGroup(ToggleGroup newGroup, bool assign)
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (assign) m_Group = newGroup;
            if (newGroup == null || !IsActive()) return;
            newGroup.RegisterToggle(this);
            if (m_IsOn) newGroup.NotifyToggleOn(this, true);
        }

        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // In an active group, turning one on turns the others off, and the last one on stays
            // on unless the group allows none; the event then reports the state it ends in.
            if (m_Group != null && m_Group.IsActive() && IsActive()
                && (m_IsOn || (!m_Group.allowSwitchOff && !m_Group.AnyTogglesOn())))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, notify);
            }
            if (notify) onValueChanged.Invoke(m_IsOn);
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;

        [NonSerialized] private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get => m_AllowSwitchOff;
            set => m_AllowSwitchOff = value;
        }

        protected override void Start()
        {
            EnsureValidState();
            base.Start();
        }

        protected override void OnEnable()
        {
            EnsureValidState();
            base.OnEnable();
        }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (var other in m_Toggles.ToArray())
            {
                if (other == toggle || other == null) continue;
                if (sendCallback) other.isOn = false;
                else other.SetIsOnWithoutNotify(false);
            }
        }

        internal bool AnyTogglesOn() => m_Toggles.Exists(t => t != null && t.isOn);

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool allow = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            try
            {
                foreach (var toggle in m_Toggles.ToArray())
                {
                    if (toggle == null) continue;
                    if (sendCallback) toggle.isOn = false;
                    else toggle.SetIsOnWithoutNotify(false);
                }
            }
            finally
            {
                m_AllowSwitchOff = allow;
            }
        }

        // Unless the group allows none, one toggle is on: the first if none is, the first of
        // those on if several are.
        private void EnsureValidState()
        {
            m_Toggles.RemoveAll(t => t == null);
            if (!m_AllowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0)
                m_Toggles[0].isOn = true;
            var first = m_Toggles.Find(t => t.isOn);
            if (first == null) return;
            foreach (var toggle in m_Toggles.ToArray())
                if (toggle != first && toggle.isOn) toggle.isOn = false;
        }
    }
}
