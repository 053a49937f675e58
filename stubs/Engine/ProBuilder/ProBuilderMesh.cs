// Stand-in for ProBuilder: an editable mesh of positions and faces (each face a list of triangle indices) that writes itself into the UnityEngine.Mesh of its MeshFilter, with normals, box-projected uvs and bounds.
using System.Collections.Generic;

namespace UnityEngine.ProBuilder
{
    public sealed class Face
    {
        internal int[] indexes;

        public Face(int[] indices)
        {
            indexes = indices == null ? new int[0] : (int[])indices.Clone();
        }
    }

    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public sealed class ProBuilderMesh : MonoBehaviour
    {
        internal List<Vector3> positionsInternal = new List<Vector3>();
        internal List<Face> facesInternal = new List<Face>();

        public IList<Face> faces => facesInternal.AsReadOnly();

        public static ProBuilderMesh Create(IEnumerable<Vector3> positions, IEnumerable<Face> faces)
        {
            var go = new GameObject("ProBuilder Mesh");
            var mesh = go.AddComponent<ProBuilderMesh>();
            mesh.Rebuild(positions, faces);
            return mesh;
        }

        internal void Rebuild(IEnumerable<Vector3> positions, IEnumerable<Face> faces)
        {
            positionsInternal = new List<Vector3>(positions);
            facesInternal = new List<Face>(faces);
            ToMesh();
            Refresh();
        }

        // Writes positions and triangles into the MeshFilter's mesh.
        internal void ToMesh()
        {
            var filter = GetComponent<MeshFilter>();
            if (filter == null)
                filter = gameObject.AddComponent<MeshFilter>();
            if (GetComponent<MeshRenderer>() == null)
                gameObject.AddComponent<MeshRenderer>();
            var mesh = filter.sharedMesh;
            if (mesh == null)
            {
                mesh = new Mesh();
                mesh.name = "pb_Mesh" + GetInstanceID();
                filter.sharedMesh = mesh;
            }
            mesh.Clear();
            mesh.vertices = positionsInternal.ToArray();
            var triangles = new List<int>();
            foreach (var face in facesInternal)
                triangles.AddRange(face.indexes);
            mesh.triangles = triangles.ToArray();
        }

        // Rebuilds the mesh from the positions and faces, then its normals, uvs, tangents and bounds.
        public void Refresh()
        {
            ToMesh();
            var mesh = GetComponent<MeshFilter>().sharedMesh;
            mesh.RecalculateNormals();
            mesh.uv = ProjectUVs();
            mesh.RecalculateTangents();
            mesh.RecalculateBounds();
        }

        // Each vertex takes the uv of the first face using it: its position seen along the axis
        // nearest to that face's normal.
        Vector2[] ProjectUVs()
        {
            var uvs = new Vector2[positionsInternal.Count];
            var done = new bool[uvs.Length];
            foreach (var face in facesInternal)
            {
                Vector3 normal = Vector3.zero;
                for (int i = 0; i + 2 < face.indexes.Length; i += 3)
                {
                    Vector3 a = positionsInternal[face.indexes[i]], b = positionsInternal[face.indexes[i + 1]], c = positionsInternal[face.indexes[i + 2]];
                    normal += Vector3.Cross(b - a, c - a);
                }
                float ax = Mathf.Abs(normal.x), ay = Mathf.Abs(normal.y), az = Mathf.Abs(normal.z);
                foreach (int index in face.indexes)
                {
                    if (done[index])
                        continue;
                    done[index] = true;
                    Vector3 p = positionsInternal[index];
                    if (ay >= ax && ay >= az)
                        uvs[index] = new Vector2(p.x, p.z);
                    else if (ax >= az)
                        uvs[index] = new Vector2(p.z, p.y);
                    else
                        uvs[index] = new Vector2(p.x, p.y);
                }
            }
            return uvs;
        }
    }
}
