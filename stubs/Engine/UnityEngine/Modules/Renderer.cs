// Stand-in for UnityEngine (renderers): renderers hold their materials (each gives its own instance through .material) and bounds from their mesh; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool[] m_Instanced = new bool[0];

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetMaterial0(value, false); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { SetAll(value, false); }
        }

        /// <summary>This renderer's own copy of its first material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0 || m_Materials[0] == null) return null;
                Instance(0);
                return m_Materials[0];
            }
            set { SetMaterial0(value, true); }
        }

        /// <summary>This renderer's own copies of its materials.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Instance(i);
                return (Material[])m_Materials.Clone();
            }
            set { SetAll(value, true); }
        }

        /// <summary>World axis-aligned bounds of the mesh.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds? local = LocalBounds;
                if (!local.HasValue) return new Bounds(transform.position, Vector3.zero);
                Vector3 c = local.Value.center, e = local.Value.extents;
                var result = new Bounds(transform.TransformPoint(c - e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
                    result.Encapsulate(transform.TransformPoint(c + corner));
                }
                return result;
            }
        }

        internal virtual Bounds? LocalBounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                var mesh = filter != null ? filter.sharedMesh : null;
                return mesh != null ? mesh.bounds : (Bounds?)null;
            }
        }

        void Instance(int i)
        {
            if (m_Instanced[i] || m_Materials[i] == null) return;
            var copy = new Material(m_Materials[i]);
            copy.name = m_Materials[i].name + " (Instance)";
            m_Materials[i] = copy;
            m_Instanced[i] = true;
        }

        void SetMaterial0(Material value, bool instanced)
        {
            if (m_Materials.Length == 0)
            {
                m_Materials = new Material[1];
                m_Instanced = new bool[1];
            }
            m_Materials[0] = value;
            m_Instanced[0] = instanced;
        }

        void SetAll(Material[] value, bool instanced)
        {
            m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
            m_Instanced = new bool[m_Materials.Length];
            for (int i = 0; i < m_Instanced.Length; i++) m_Instanced[i] = instanced;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Instanced;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; m_Instanced = false; }
        }

        /// <summary>This filter's own copy of its mesh (a new empty mesh when there is none), made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (!m_Instanced || m_Mesh == null)
                {
                    var copy = m_Mesh != null ? m_Mesh.Copy() : new Mesh();
                    copy.name = (m_Mesh != null ? m_Mesh.name : "") + " Instance";
                    m_Mesh = copy;
                    m_Instanced = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Instanced = true; }
        }
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, Vector3.zero };

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Count)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        internal override Bounds? LocalBounds
        {
            get
            {
                var b = new Bounds(transform.InverseTransformPoint(m_Positions[0]), Vector3.zero);
                foreach (var p in m_Positions) b.Encapsulate(transform.InverseTransformPoint(p));
                return b;
            }
        }
    }
}
