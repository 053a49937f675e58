// Stand-in for UnityEngine (core): Component and Behaviour, attached to a GameObject and forwarding to it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject?.m_Transform;

        internal override string GetName() => (object)m_GameObject != null ? m_GameObject.name : base.GetName();

        internal override void SetName(string value)
        {
            if ((object)m_GameObject != null) m_GameObject.name = value;
            else base.SetName(value);
        }

        public string tag
        {
            get => m_GameObject.tag;
            set => m_GameObject.tag = value;
        }

        /// <summary>
        /// Forwards to GameObject.CompareTag, which in this stub is a plain string comparison with
        /// no check that the tag is defined.
        /// </summary>
        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Lifecycle.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy && m_EnableCalled;
    }
}
