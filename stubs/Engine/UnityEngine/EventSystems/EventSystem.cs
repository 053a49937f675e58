// Stand-in for UnityEngine.EventSystems: EventSystem, the scene's current selection; nothing is laid out, so the pointer is over UI only when the host says so.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        // Set by the host: whether the pointer is over a UI element. Nothing is laid out here, so
        // the stand-in cannot tell by itself.
        public static bool hostPointerOverUI;

        [NonSerialized] private GameObject m_CurrentSelected;
        [NonSerialized] private bool m_Selecting;

        // The first enabled EventSystem.
        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        internal bool alreadySelecting => m_Selecting;

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            base.OnDisable();
        }

        public bool IsPointerOverGameObject() => hostPointerOverUI;

        // The object before gets OnDeselect, the new one OnSelect (on their enabled handlers).
        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_Selecting)
            {
                Debug.LogError("Attempting to select " + (selected != null ? selected.name : "null") + " while already selecting an object.");
                return;
            }
            if (selected == m_CurrentSelected) return;
            m_Selecting = true;
            try
            {
                var data = new BaseEventData(this);
                Execute<IDeselectHandler>(m_CurrentSelected, h => h.OnDeselect(data));
                m_CurrentSelected = selected;
                Execute<ISelectHandler>(m_CurrentSelected, h => h.OnSelect(data));
            }
            finally
            {
                m_Selecting = false;
            }
        }

        private static void Execute<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            if (target == null) return;
            foreach (var component in target.GetComponents<Component>())
            {
                if (!(component is T handler)) continue;
                if (component is Behaviour behaviour && !behaviour.isActiveAndEnabled) continue;
                call(handler);
            }
        }
    }
}
