// Stand-in for UnityEngine (meshes): a mesh holds its vertices, uvs and triangles, with real bounds, normals, tangents and combining.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_Uv = new Vector2[0];
        readonly List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

        public Mesh() { }

        internal Bounds bounds;

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_Uv.Clone(); }
            set { m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        /// <summary>All sub-meshes' triangles in one list; setting it leaves one sub-mesh.</summary>
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (var s in m_SubMeshes) all.AddRange(s);
                return all.ToArray();
            }
            set
            {
                m_SubMeshes.Clear();
                m_SubMeshes.Add(CheckIndices(value));
                RecalculateBounds();
            }
        }

        public int subMeshCount => m_SubMeshes.Count;

        internal int[] GetTriangles(int submesh)
        {
            return (int[])m_SubMeshes[submesh].Clone();
        }

        int[] CheckIndices(int[] indices)
        {
            if (indices == null) return new int[0];
            // An index outside the vertex array throws an ArgumentException here, and the
            // triangles are left unchanged; Unity instead logs an error.
            foreach (int i in indices)
                if (i < 0 || i >= m_Vertices.Length)
                    throw new ArgumentException("Mesh.triangles is out of bounds: an index refers to a vertex that doesn't exist.");
            return (int[])indices.Clone();
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Tangents = new Vector4[0];
            m_Uv = new Vector2[0];
            m_SubMeshes.Clear();
            m_SubMeshes.Add(new int[0]);
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Area-weighted face normals summed at each vertex.</summary>
        public void RecalculateNormals()
        {
            var result = new Vector3[m_Vertices.Length];
            foreach (var s in m_SubMeshes)
                for (int i = 0; i + 2 < s.Length; i += 3)
                {
                    var n = Vector3.Cross(m_Vertices[s[i + 1]] - m_Vertices[s[i]], m_Vertices[s[i + 2]] - m_Vertices[s[i]]);
                    result[s[i]] += n;
                    result[s[i + 1]] += n;
                    result[s[i + 2]] += n;
                }
            for (int i = 0; i < result.Length; i++) result[i] = result[i].normalized;
            m_Normals = result;
        }

        /// <summary>Tangents along the texture's u direction where there are uvs, else along x.</summary>
        public void RecalculateTangents()
        {
            var tan = new Vector3[m_Vertices.Length];
            bool hasUv = m_Uv.Length == m_Vertices.Length;
            foreach (var s in m_SubMeshes)
                for (int i = 0; i + 2 < s.Length; i += 3)
                {
                    int a = s[i], b = s[i + 1], c = s[i + 2];
                    Vector3 e1 = m_Vertices[b] - m_Vertices[a], e2 = m_Vertices[c] - m_Vertices[a];
                    Vector3 t = e1;
                    if (hasUv)
                    {
                        Vector2 d1 = m_Uv[b] - m_Uv[a], d2 = m_Uv[c] - m_Uv[a];
                        float det = d1.x * d2.y - d2.x * d1.y;
                        if (Mathf.Abs(det) > 1e-12f) t = (e1 * d2.y - e2 * d1.y) / det;
                    }
                    tan[a] += t;
                    tan[b] += t;
                    tan[c] += t;
                }
            var result = new Vector4[tan.Length];
            for (int i = 0; i < tan.Length; i++)
            {
                Vector3 t = tan[i].sqrMagnitude > 0f ? tan[i].normalized : Vector3.right;
                result[i] = new Vector4(t.x, t.y, t.z, 1f);
            }
            m_Tangents = result;
        }

        /// <summary>
        /// Appends the meshes (each transformed when useMatrices) into this one: one sub-mesh in
        /// all when mergeSubMeshes, else one per combine instance.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var verts = new List<Vector3>();
            var norms = new List<Vector3>();
            var uvs = new List<Vector2>();
            var subs = new List<int[]>();
            var merged = new List<int>();
            bool allNormals = true, allUv = true;
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                var m = ci.mesh;
                int offset = verts.Count;
                foreach (var v in m.m_Vertices) verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
                if (m.m_Normals.Length == m.m_Vertices.Length)
                    foreach (var n in m.m_Normals) norms.Add(useMatrices ? ci.transform.MultiplyVector(n).normalized : n);
                else allNormals = false;
                if (m.m_Uv.Length == m.m_Vertices.Length) uvs.AddRange(m.m_Uv); else allUv = false;
                var tris = m.GetTriangles(Math.Clamp(ci.subMeshIndex, 0, m.subMeshCount - 1));
                for (int i = 0; i < tris.Length; i++) tris[i] += offset;
                if (mergeSubMeshes) merged.AddRange(tris);
                else subs.Add(tris);
            }
            // Clear empties the tangents and nothing refills them, so the combined mesh has no
            // tangents; Unity carries the source meshes' tangents over along with their other
            // vertex data.
            Clear();
            m_Vertices = verts.ToArray();
            if (allNormals) m_Normals = norms.ToArray();
            if (allUv) m_Uv = uvs.ToArray();
            m_SubMeshes.Clear();
            if (mergeSubMeshes) m_SubMeshes.Add(merged.ToArray());
            else m_SubMeshes.AddRange(subs);
            if (m_SubMeshes.Count == 0) m_SubMeshes.Add(new int[0]);
            RecalculateBounds();
        }

        internal Mesh Copy()
        {
            var copy = new Mesh();
            copy.name = name;
            copy.m_Vertices = (Vector3[])m_Vertices.Clone();
            copy.m_Normals = (Vector3[])m_Normals.Clone();
            copy.m_Tangents = (Vector4[])m_Tangents.Clone();
            copy.m_Uv = (Vector2[])m_Uv.Clone();
            copy.m_SubMeshes.Clear();
            foreach (var s in m_SubMeshes) copy.m_SubMeshes.Add((int[])s.Clone());
            copy.bounds = bounds;
            return copy;
        }
    }
}
