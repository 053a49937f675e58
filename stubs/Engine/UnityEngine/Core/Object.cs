// Stand-in for UnityEngine (core): the base of all engine objects, with Unity's null rule, Instantiate, Destroy and the Find functions.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        [ThreadStatic] internal static int s_CreatingComponent;

        readonly int m_InstanceId;
        internal volatile bool m_Destroyed;
        internal bool m_Alive;
        internal bool m_DestroyQueued;
        string m_Name = "";

        public Object()
        {
            m_InstanceId = -Interlocked.Increment(ref s_NextId);
            // A component made with new, outside CreateComponent, is never registered and compares
            // equal to null. Unity does the same but also logs a warning about creating a
            // MonoBehaviour with new, which this stub omits.
            m_Alive = !(this is Component) || s_CreatingComponent > 0;
            if (m_Alive) ObjectRegistry.Add(this);
        }

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value ?? "";

        public int GetInstanceID() => m_InstanceId;

        internal bool IsAlive => m_Alive && !m_Destroyed;

        static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = (object)a == null || !a.IsAlive;
            bool bNull = (object)b == null || !b.IsAlive;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y) => CompareBaseObjects(x, y);
        public static bool operator !=(Object x, Object y) => !CompareBaseObjects(x, y);
        public static implicit operator bool(Object exists) => (object)exists != null && exists.IsAlive;

        public override bool Equals(object other)
        {
            if (other == null) return !IsAlive;
            if (other is Object o) return CompareBaseObjects(this, o);
            return false;
        }

        public override int GetHashCode() => m_InstanceId;

        public override string ToString() => (IsAlive ? name : "null") + " (" + GetType().FullName + ")";

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object => (T)ObjectCopier.Instantiate(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)ObjectCopier.Instantiate(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)ObjectCopier.Instantiate(original, parent, true, position, rotation);

        // ---- Destroy ----
        public static void Destroy(Object obj) => Lifecycle.Destroy(obj, 0f);
        public static void DestroyImmediate(Object obj) => Lifecycle.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A component or child GameObject marks its whole root here. Unity applies
            // DontDestroyOnLoad only to root GameObjects and logs a warning for others.
            if ((object)go != null) go.transform.Root.gameObject.m_DontDestroyOnLoad = true;
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => (T)ObjectRegistry.FindFirst(typeof(T), false);
        public static Object FindObjectOfType(Type type) => ObjectRegistry.FindFirst(type, false);
        public static T[] FindObjectsOfType<T>() where T : Object => ToArray<T>(ObjectRegistry.FindAll(typeof(T), false));

        static T[] ToArray<T>(List<Object> list)
        {
            var result = new T[list.Count];
            for (int i = 0; i < list.Count; i++) result[i] = (T)(object)list[i];
            return result;
        }
    }
}
