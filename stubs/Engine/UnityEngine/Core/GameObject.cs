// Stand-in for UnityEngine (core): GameObject with active state, tag, layer, components and its Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_InScene;
        internal bool m_DontDestroyOnLoad;
        string m_Tag = "Untagged";
        int m_Layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            m_InScene = !Lifecycle.BuildingPrefab;
            this.name = name;
            bool rect = false;
            if (components != null)
                foreach (var t in components)
                    if (t != null && typeof(RectTransform).IsAssignableFrom(t)) rect = true;
            m_Transform = (Transform)Lifecycle.CreateComponent(rect ? typeof(RectTransform) : typeof(Transform), this);
            lock (m_Components) m_Components.Add(m_Transform);
            Lifecycle.OnGameObjectCreated(this);
            if (components != null)
                foreach (var t in components)
                    if (t != null && !typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public GameObject gameObject => this;

        public Transform transform => m_Transform;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf) return false;
                var p = m_Transform?.m_Parent;
                return (object)p == null || p.m_GameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            Lifecycle.SetActive(this, value);
        }

        public string tag
        {
            get => m_Tag;
            // Any non-empty string is accepted here, and null or empty becomes "Untagged"; Unity
            // throws for a tag that is not defined in the project.
            set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        /// <summary>
        /// A plain string comparison: an undefined tag just gives false here, whereas Unity reports
        /// an error for it.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;

        public int layer
        {
            get => m_Layer;
            // Any int is stored in this stub; Unity accepts only layers 0 to 31 and logs an error
            // otherwise.
            set => m_Layer = value;
        }

        // ---- components ----
        internal List<Component> ComponentsSnapshot()
        {
            lock (m_Components) return new List<Component>(m_Components);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => Lifecycle.AddComponent(this, componentType);

        public T GetComponent<T>()
        {
            foreach (var c in ComponentsSnapshot())
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in ComponentsSnapshot())
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in ComponentsSnapshot())
                if (c is T t) results.Add(t);
        }


        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default : (T)(object)c;
        }


        Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            var own = GetComponent(type);
            if (own != null) return own;
            foreach (var child in m_Transform.ChildrenSnapshot())
            {
                var found = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }


        void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(includeInactive, results);
        }

        void CollectInChildren<T>(bool includeInactive, List<T> results)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in ComponentsSnapshot())
                if (c is T t) results.Add(t);
            foreach (var child in m_Transform.ChildrenSnapshot())
                child.m_GameObject.CollectInChildren(includeInactive, results);
        }


        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            var c = GetComponentInParent(typeof(T), includeInactive);
            return c == null ? default : (T)(object)c;
        }


        Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (var t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                var go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                var c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            // Only an exact name match is used here, with no path handling; Unity's Find treats a
            // name containing '/' as a path through the hierarchy.
            foreach (var go in ObjectRegistry.GameObjects(false))
                if (go.name == name) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // An undefined tag gives null in this stub (or an empty array in
            // FindGameObjectsWithTag), unlike Unity, which throws.
            foreach (var go in ObjectRegistry.GameObjects(false))
                if (go.m_Tag == tag) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in ObjectRegistry.GameObjects(false))
                if (go.m_Tag == tag) list.Add(go);
            return list.ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Unity's CreatePrimitive also adds a mesh filter, a renderer and a collider; here the
            // object has only its Transform and is named after the enum value.
            return new GameObject(type.ToString());
        }
    }

    /// <summary>
    /// Only Cube is defined in this stub, with the same value it has in Unity; the other Unity
    /// primitive types are absent.
    /// </summary>
    public enum PrimitiveType { Cube = 3 }
}
