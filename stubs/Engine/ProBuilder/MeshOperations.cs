// Stand-in for ProBuilder's mesh operations: a polygon triangulated by ear clipping and extruded into a closed slab, faces split into triangles, and meshes combined into one.
using System;
using System.Collections.Generic;

namespace UnityEngine.ProBuilder.MeshOperations
{
    public static class AppendElements
    {
        /// <summary>
        /// Replaces the mesh with the polygon (points in order, either winding) triangulated and,
        /// when extrude isn't 0, extruded by extrude along the polygon's normal turned upwards.
        /// Faces point outwards: the polygon's own face up for a negative extrude (a floor), down
        /// for a positive one (a ceiling), up with no extrude; flipNormals turns every face round.
        /// </summary>
        public static void CreateShapeFromPolygon(ProBuilderMesh poly, IList<Vector3> points, float extrude, bool flipNormals)
        {
            var ring = new List<Vector3>();
            foreach (var p in points)
                if (ring.Count == 0 || (ring[ring.Count - 1] - p).sqrMagnitude > 1e-12f)
                    ring.Add(p);
            if (ring.Count > 1 && (ring[0] - ring[ring.Count - 1]).sqrMagnitude <= 1e-12f)
                ring.RemoveAt(ring.Count - 1);
            if (ring.Count < 3)
            {
                poly.Rebuild(new Vector3[0], new Face[0]);
                return;
            }

            Vector3 normal = Triangulation.Normal(ring);
            // The polygon's "up": its normal turned to the world's up (as is for a wall-like polygon).
            Vector3 up = Vector3.Dot(normal, Vector3.up) < 0f ? -normal : normal;
            // True when the points wind counter-clockwise around up (by the right-hand rule).
            bool ccwAroundUp = Vector3.Dot(normal, up) > 0f;
            var triangles = Triangulation.Triangulate(ring, up);

            var positions = new List<Vector3>();
            var faces = new List<Face>();

            if (extrude == 0f)
            {
                faces.Add(Cap(positions, ring, Vector3.zero, triangles, flipNormals ? -up : up));
                poly.Rebuild(positions, faces);
                return;
            }

            Vector3 offset = up * extrude;
            Vector3 baseFacing = extrude < 0f ? up : -up;
            faces.Add(Cap(positions, ring, Vector3.zero, triangles, flipNormals ? -baseFacing : baseFacing));
            faces.Add(Cap(positions, ring, offset, triangles, flipNormals ? baseFacing : -baseFacing));
            for (int i = 0; i < ring.Count; i++)
            {
                Vector3 a = ring[i], b = ring[(i + 1) % ring.Count];
                Vector3 outward = Vector3.Cross(b - a, up);
                if (!ccwAroundUp)
                    outward = -outward;
                if (flipNormals)
                    outward = -outward;
                int start = positions.Count;
                positions.Add(a);
                positions.Add(b);
                positions.Add(b + offset);
                positions.Add(a + offset);
                var quad = new List<int>();
                AddTriangle(quad, positions, start, start + 1, start + 2, outward);
                AddTriangle(quad, positions, start, start + 2, start + 3, outward);
                faces.Add(new Face(quad.ToArray()));
            }
            poly.Rebuild(positions, faces);
        }

        // A copy of the ring moved by offset, its triangles turned to face facing.
        static Face Cap(List<Vector3> positions, List<Vector3> ring, Vector3 offset, List<int> triangles, Vector3 facing)
        {
            int start = positions.Count;
            foreach (var p in ring)
                positions.Add(p + offset);
            var indices = new List<int>();
            for (int i = 0; i + 2 < triangles.Count; i += 3)
                AddTriangle(indices, positions, start + triangles[i], start + triangles[i + 1], start + triangles[i + 2], facing);
            return new Face(indices.ToArray());
        }

        // Adds the triangle wound so that its front (Cross(b - a, c - a)) faces facing.
        static void AddTriangle(List<int> indices, List<Vector3> positions, int a, int b, int c, Vector3 facing)
        {
            Vector3 n = Vector3.Cross(positions[b] - positions[a], positions[c] - positions[a]);
            indices.Add(a);
            if (Vector3.Dot(n, facing) >= 0f)
            {
                indices.Add(b);
                indices.Add(c);
            }
            else
            {
                indices.Add(c);
                indices.Add(b);
            }
        }
    }

    internal static class Triangulation
    {
        // Newell's normal: its direction tells the winding, its length twice the area.
        internal static Vector3 Normal(IList<Vector3> ring)
        {
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < ring.Count; i++)
            {
                Vector3 a = ring[i], b = ring[(i + 1) % ring.Count];
                x += ((double)a.y - b.y) * ((double)a.z + b.z);
                y += ((double)a.z - b.z) * ((double)a.x + b.x);
                z += ((double)a.x - b.x) * ((double)a.y + b.y);
            }
            var n = new Vector3((float)x, (float)y, (float)z);
            return n.sqrMagnitude > 0f ? n.normalized : Vector3.up;
        }

        /// <summary>
        /// Ear clipping of the ring seen along axis: indices into the ring, three per triangle.
        /// Points on a straight edge are dropped from the caps only when nothing else is left.
        /// </summary>
        internal static List<int> Triangulate(IList<Vector3> ring, Vector3 axis)
        {
            // A 2D frame in the plane across axis.
            Vector3 u = Vector3.Cross(axis, Mathf.Abs(axis.y) < 0.9f ? Vector3.up : Vector3.right).normalized;
            Vector3 v = Vector3.Cross(axis, u).normalized;
            int n = ring.Count;
            var px = new double[n];
            var py = new double[n];
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            for (int i = 0; i < n; i++)
            {
                px[i] = Vector3.Dot(ring[i], u);
                py[i] = Vector3.Dot(ring[i], v);
                minX = Math.Min(minX, px[i]); maxX = Math.Max(maxX, px[i]);
                minY = Math.Min(minY, py[i]); maxY = Math.Max(maxY, py[i]);
            }
            double size = Math.Max(maxX - minX, maxY - minY);
            double eps = size * size * 1e-10;

            // Work on a counter-clockwise ring.
            double area = 0;
            for (int i = 0; i < n; i++)
            {
                int j = (i + 1) % n;
                area += px[i] * py[j] - px[j] * py[i];
            }
            var remaining = new List<int>();
            for (int i = 0; i < n; i++)
                remaining.Add(area >= 0 ? i : n - 1 - i);

            var result = new List<int>();
            while (remaining.Count > 3)
            {
                int count = remaining.Count;
                int ear = -1;
                for (int i = 0; i < count && ear < 0; i++)
                {
                    int a = remaining[(i + count - 1) % count], b = remaining[i], c = remaining[(i + 1) % count];
                    if (Cross(px, py, a, b, c) <= eps)
                        continue;
                    bool empty = true;
                    foreach (int p in remaining)
                    {
                        if (p == a || p == b || p == c)
                            continue;
                        if (SamePoint(px, py, p, a, eps) || SamePoint(px, py, p, b, eps) || SamePoint(px, py, p, c, eps))
                            continue;
                        if (Inside(px, py, p, a, b, c, eps))
                        {
                            empty = false;
                            break;
                        }
                    }
                    if (empty)
                        ear = i;
                }
                if (ear >= 0)
                {
                    result.Add(remaining[(ear + count - 1) % count]);
                    result.Add(remaining[ear]);
                    result.Add(remaining[(ear + 1) % count]);
                    remaining.RemoveAt(ear);
                    continue;
                }
                // No ear: drop the flattest corner (a point on a straight edge, or the least bad of
                // a self-touching ring).
                int flattest = 0;
                double best = double.MaxValue;
                for (int i = 0; i < count; i++)
                {
                    double cross = Math.Abs(Cross(px, py, remaining[(i + count - 1) % count], remaining[i], remaining[(i + 1) % count]));
                    if (cross < best)
                    {
                        best = cross;
                        flattest = i;
                    }
                }
                if (best > eps)
                {
                    result.Add(remaining[(flattest + count - 1) % count]);
                    result.Add(remaining[flattest]);
                    result.Add(remaining[(flattest + 1) % count]);
                }
                remaining.RemoveAt(flattest);
            }
            if (remaining.Count == 3 && Math.Abs(Cross(px, py, remaining[0], remaining[1], remaining[2])) > eps)
                result.AddRange(remaining);
            return result;
        }

        static double Cross(double[] x, double[] y, int a, int b, int c)
        {
            return (x[b] - x[a]) * (y[c] - y[a]) - (y[b] - y[a]) * (x[c] - x[a]);
        }

        static bool SamePoint(double[] x, double[] y, int p, int q, double eps)
        {
            double dx = x[p] - x[q], dy = y[p] - y[q];
            return dx * dx + dy * dy <= eps;
        }

        // Inside or on the edges of the counter-clockwise triangle abc.
        static bool Inside(double[] x, double[] y, int p, int a, int b, int c, double eps)
        {
            return Cross(x, y, a, b, p) >= -eps && Cross(x, y, b, c, p) >= -eps && Cross(x, y, c, a, p) >= -eps;
        }
    }

    public static class SurfaceTopology
    {
        // Each face becomes one face per triangle.
        public static Face[] ToTriangles(ProBuilderMesh mesh, IList<Face> faces)
        {
            var split = new List<Face>();
            foreach (var face in new List<Face>(faces))
            {
                int at = mesh.facesInternal.IndexOf(face);
                if (at < 0)
                    continue;
                var parts = new List<Face>();
                for (int i = 0; i + 2 < face.indexes.Length; i += 3)
                    parts.Add(new Face(new[] { face.indexes[i], face.indexes[i + 1], face.indexes[i + 2] }));
                mesh.facesInternal.RemoveAt(at);
                mesh.facesInternal.InsertRange(at, parts);
                split.AddRange(parts);
            }
            return split.ToArray();
        }
    }

    public static class CombineMeshes
    {
        /// <summary>
        /// Appends the other meshes' positions (moved into the target's local space) and faces to
        /// meshTarget; the other meshes are left as they were.
        /// </summary>
        public static List<ProBuilderMesh> Combine(IEnumerable<ProBuilderMesh> meshes, ProBuilderMesh meshTarget)
        {
            var positions = new List<Vector3>(meshTarget.positionsInternal);
            var faces = new List<Face>(meshTarget.facesInternal);
            foreach (var mesh in meshes)
            {
                if (mesh == null || mesh == meshTarget)
                    continue;
                int offset = positions.Count;
                foreach (var p in mesh.positionsInternal)
                    positions.Add(meshTarget.transform.InverseTransformPoint(mesh.transform.TransformPoint(p)));
                foreach (var face in mesh.facesInternal)
                {
                    var indices = new int[face.indexes.Length];
                    for (int i = 0; i < indices.Length; i++)
                        indices[i] = face.indexes[i] + offset;
                    faces.Add(new Face(indices));
                }
            }
            meshTarget.Rebuild(positions, faces);
            return new List<ProBuilderMesh> { meshTarget };
        }
    }
}
