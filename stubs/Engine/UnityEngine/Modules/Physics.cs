// Stand-in for UnityEngine (Physics module): no simulation; raycasts test the world bounds of enabled colliders whose layer is in the mask, and bodies hold their values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Layers: Unity's built-in ones and the project's (DORRATEC.Layer).
    /// </summary>
    public struct LayerMask
    {
        static readonly string[] names = new string[32];

        static LayerMask()
        {
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[10] = "Floor";
            names[11] = "Wall";
            names[12] = "Product";
            names[13] = "Drawing";
            names[14] = "Ceiling";
            names[15] = "Player";
            names[16] = "Gizmo";
            names[17] = "OverUI";
            names[18] = "SeeThrough";
            names[19] = "Mask";
            names[20] = "CutoutObject";
        }

        int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(names, layerName);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        /// <summary>
        /// distance is an internal field here, while Unity's RaycastHit.distance is a public
        /// property, so code outside this assembly cannot read it against this stub.
        /// </summary>
        internal float distance;
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        // Every layer but "Ignore Raycast".
        const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>Nothing collides here, so there is nothing to ignore.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = Cast(ray, maxDistance, layerMask);
            hitInfo = default;
            if (hits.Count == 0) return false;
            hitInfo = hits[0];
            foreach (var h in hits)
                if (h.distance < hitInfo.distance) hitInfo = h;
            return true;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            return Cast(ray, maxDistance, DefaultRaycastLayers).ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            return Cast(ray, maxDistance, layerMask).ToArray();
        }

        // Hits in the colliders' creation order. A ray that starts inside a collider's bounds
        // doesn't hit it.
        static List<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            Vector3 o = ray.origin, d = ray.direction;
            if (d.sqrMagnitude == 0f) return hits;
            foreach (var collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                Bounds b = collider.bounds;
                if (Enter(b, o, d, out float t, out Vector3 normal) && t <= maxDistance)
                    hits.Add(new RaycastHit { point = o + d * t, normal = normal, distance = t, collider = collider });
            }
            return hits;
        }

        // Slab test: where the ray enters the box from outside, and the face it enters through.
        static bool Enter(Bounds b, Vector3 o, Vector3 d, out float distance, out Vector3 normal)
        {
            Vector3 lo = b.min, hi = b.max;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            distance = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i];
                float t2 = (hi[i] - o[i]) / d[i];
                float s = -1f;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1f; }
                if (t1 > tMin) { tMin = t1; axis = i; sign = s; }
                if (t2 < tMax) tMax = t2;
            }
            if (axis < 0 || tMin < 0f || tMin > tMax) return false;
            distance = tMin;
            Vector3 n = Vector3.zero;
            n[axis] = sign;
            normal = n;
            return true;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>World axis-aligned bounds; empty when disabled.</summary>
        public Bounds bounds
        {
            get
            {
                if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return new Bounds();
                return WorldBounds(LocalBounds);
            }
        }

        internal virtual Bounds LocalBounds => new Bounds();

        internal Bounds WorldBounds(Bounds local)
        {
            Vector3 c = local.center, e = local.extents;
            Vector3 first = transform.TransformPoint(c - e);
            var result = new Bounds(first, Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                var corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
                result.Encapsulate(transform.TransformPoint(c + corner));
            }
            return result;
        }

        // The bounds of the mesh on the same object, if any.
        internal bool MeshBounds(out Bounds local)
        {
            var filter = GetComponent<MeshFilter>();
            var mesh = filter != null ? filter.sharedMesh : null;
            local = mesh != null ? mesh.bounds : new Bounds();
            return mesh != null;
        }
    }

    /// <summary>Until its size or center is set, a box fits the mesh on its object, as a newly added one does.</summary>
    public class BoxCollider : Collider
    {
        Vector3? m_Center, m_Size;

        public Vector3 center
        {
            get { Fit(); return m_Center ?? Vector3.zero; }
            set { Fit(); m_Center = value; }
        }

        public Vector3 size
        {
            get { Fit(); return m_Size ?? Vector3.one; }
            set { Fit(); m_Size = value; }
        }

        /// <summary>
        /// The stub fits the box the first time center or size is read or written, so it takes the
        /// mesh present at that moment; Unity fits once, when the collider is added.
        /// </summary>
        void Fit()
        {
            if (m_Center.HasValue || m_Size.HasValue) return;
            if (MeshBounds(out Bounds b))
            {
                m_Center = b.center;
                m_Size = b.size;
            }
        }

        internal override Bounds LocalBounds => new Bounds(center, size);
    }

    /// <summary>Until its mesh is set, it uses the mesh on its object, as a newly added one does.</summary>
    public class MeshCollider : Collider
    {
        Mesh m_Mesh;
        bool m_MeshSet;

        public Mesh sharedMesh
        {
            get
            {
                // Until set, this follows whatever mesh the MeshFilter holds at each read, whereas
                // Unity takes the filter's mesh into the collider once, when it is added.
                if (m_MeshSet) return m_Mesh;
                var filter = GetComponent<MeshFilter>();
                return filter != null ? filter.sharedMesh : null;
            }
            set { m_Mesh = value; m_MeshSet = true; }
        }

        public bool convex { get; set; }

        internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : new Bounds();
    }

    public class CapsuleCollider : Collider
    {
        /// <summary>
        /// center, radius and direction are internal fields in this stub; in Unity they are public
        /// properties.
        /// </summary>
        internal Vector3 center;
        internal float radius = 0.5f;
        public float height { get; set; } = 2f;

        // 0, 1, 2: the axis along x, y, z.
        internal int direction = 1;

        internal override Bounds LocalBounds
        {
            get
            {
                var size = new Vector3(radius * 2f, radius * 2f, radius * 2f);
                size[direction] = Mathf.Max(height, radius * 2f);
                return new Bounds(center, size);
            }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;

        /// <summary>Moves the object at once.</summary>
        public void MovePosition(Vector3 position)
        {
            // Unity applies MovePosition at the next physics step, not at once as this stub does.
            transform.position = position;
        }
    }
}
