// Stand-in for UnityEngine.EventSystems: EventTrigger, the inspector's list of pointer events on an object, each calling what was wired to it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only these two trigger types exist in this stub. Unity's EventTriggerType also has
    /// PointerDown, PointerClick, Drag, Select, Submit and others.
    /// </summary>
    public enum EventTriggerType { PointerEnter, PointerExit }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);

        public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers)
                if (entry.eventID == id) entry.callback.Invoke(eventData);
        }
    }
}
