// Stand-in for UnityEngine (core): Transform, the hierarchy with local and world position, rotation and scale, and child order.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        protected Transform() { }

        internal List<Transform> ChildrenSnapshot()
        {
            lock (m_Children) return new List<Transform>(m_Children);
        }

        // ---- hierarchy ----
        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if ((object)parent != null && !parent) parent = null;
            if (ReferenceEquals(parent, m_Parent)) return;
            for (var p = parent; (object)p != null; p = p.m_Parent)
                if (ReferenceEquals(p, this)) return;
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            bool wasActive = m_GameObject.activeInHierarchy;
            if ((object)m_Parent != null) lock (m_Parent.m_Children) m_Parent.m_Children.Remove(this);
            m_Parent = parent;
            if ((object)parent != null) lock (parent.m_Children) parent.m_Children.Add(this);
            if ((object)parent != null && !parent.m_GameObject.m_InScene) SetInScene(false);
            else if ((object)parent != null && parent.m_GameObject.m_InScene && !m_GameObject.m_InScene) SetInScene(true);
            if (worldPositionStays)
            {
                m_LocalRotation = (object)parent == null ? wr : Quaternion.Inverse(parent.rotation) * wr;
                m_LocalPosition = (object)parent == null ? wp : parent.InverseTransformPoint(wp);
                Vector3 ps = (object)parent == null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
                        Lifecycle.OnHierarchyActiveMaybeChanged(m_GameObject, wasActive);
        }

        void SetInScene(bool inScene)
        {
            m_GameObject.m_InScene = inScene;
            foreach (var c in ChildrenSnapshot()) c.SetInScene(inScene);
        }

        static float Div(float a, float b) => b == 0f ? a : a / b;

        internal Transform Root
        {
            get
            {
                var t = this;
                while ((object)t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount
        {
            get { lock (m_Children) return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            lock (m_Children)
            {
                // An out-of-range index throws ArgumentOutOfRangeException in this stub, unlike
                // Unity, which throws a UnityException with this message.
                if (index < 0 || index >= m_Children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
                return m_Children[index];
            }
        }

        public int GetSiblingIndex()
        {
            // A root transform always gives 0 in this stub, unlike Unity, which gives its index
            // among the scene's root objects.
            if ((object)m_Parent == null) return 0;
            lock (m_Parent.m_Children) return m_Parent.m_Children.IndexOf(this);
        }

        internal void SetSiblingIndex(int index)
        {
            // A root transform keeps its place in this stub, unlike Unity, which reorders the
            // scene's root objects.
            if ((object)m_Parent == null) return;
            var list = m_Parent.m_Children;
            lock (list)
            {
                list.Remove(this);
                if (index < 0) index = 0;
                if (index > list.Count) index = list.Count;
                list.Insert(index, this);
            }
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => ChildrenSnapshot().GetEnumerator();

        // ---- local values ----
        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        // ---- world values ----
        public Vector3 position
        {
            get => (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get => (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale
        {
            get
            {
                if ((object)m_Parent == null) return m_LocalScale;
                var p = m_Parent.lossyScale;
                // World scale is the component-wise product of local scales down the chain, with
                // rotation ignored. Under a rotated parent with non-uniform scale this differs
                // from Unity, which derives lossyScale from the world matrix.
                return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
            }
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.rotation = rotation;
            this.position = position;
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        /// <summary>
        /// up is read-only in this stub, unlike Unity, whose setter turns the transform so that its
        /// up axis points along the given vector.
        /// </summary>
        public Vector3 up => rotation * Vector3.up;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return (object)m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        // ---- conversions ----
        public Vector3 TransformPoint(Vector3 p)
        {
            var local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return (object)m_Parent == null ? local : m_Parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var inParent = (object)m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        // ---- movement ----
        // Moves along the transform's own axes.
        public void Translate(Vector3 translation) => position += rotation * translation;

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        // Turns about the transform's own axes.
        public void Rotate(Vector3 eulers) => localRotation = m_LocalRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target)
        {
            var dir = target.position - position;
            if (dir == Vector3.zero) return;
            rotation = Quaternion.LookRotation(dir, Vector3.up);
        }
    }
}
