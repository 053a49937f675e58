// Stand-in for UnityEngine (Camera): a camera keeps its transform, projection and target texture and converts between screen, viewport and world with real projection math; Render draws nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? m_Aspect;

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public RenderTexture targetTexture { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }

        /// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                    if (camera.enabled && camera.CompareTag("MainCamera")) return camera;
                return null;
            }
        }

        /// <summary>The enabled cameras on active objects.</summary>
        public static Camera[] allCameras
        {
            get
            {
                var result = new System.Collections.Generic.List<Camera>();
                foreach (var camera in FindObjectsOfType<Camera>())
                    if (camera.enabled) result.Add(camera);
                return result.ToArray();
            }
        }

        /// <summary>Width over height of the pixel rectangle unless set.</summary>
        public float aspect
        {
            get
            {
                if (m_Aspect.HasValue) return m_Aspect.Value;
                Rect r = PixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { m_Aspect = value; }
        }

        /// <summary>Nothing is drawn.</summary>
        public void Render() { }

        // The viewport in pixels: the whole target texture, else the whole screen.
        Rect PixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(0f, 0f, w, h);
            }
        }

        Vector3 ScreenToViewport(Vector3 p)
        {
            Rect r = PixelRect;
            return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
        }

        Vector3 ViewportToScreen(Vector3 v)
        {
            Rect r = PixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        // Camera space: x right, y up, z the distance along the view direction.
        Vector3 ViewportToCamera(Vector3 v)
        {
            float halfHeight = orthographic ? orthographicSize : v.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * aspect;
            return new Vector3((v.x * 2f - 1f) * halfWidth, (v.y * 2f - 1f) * halfHeight, v.z);
        }

        Vector3 CameraToViewport(Vector3 c)
        {
            float halfHeight = orthographic ? orthographicSize : c.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * aspect;
            return new Vector3(0.5f + c.x / halfWidth * 0.5f, 0.5f + c.y / halfHeight * 0.5f, c.z);
        }

        Vector3 CameraToWorld(Vector3 c) => transform.position + transform.rotation * c;

        Vector3 WorldToCamera(Vector3 w) => Quaternion.Inverse(transform.rotation) * (w - transform.position);

        Vector3 ViewportToWorld(Vector3 v) => CameraToWorld(ViewportToCamera(v));

        Vector3 WorldToViewport(Vector3 w) => CameraToViewport(WorldToCamera(w));

        /// <summary>z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreen(WorldToViewport(position));

        /// <summary>z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorld(ScreenToViewport(position));

        /// <summary>A ray from the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 v = ScreenToViewport(pos);
            v.z = nearClipPlane;
            Vector3 origin = ViewportToWorld(v);
            Vector3 direction = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, direction);
        }
    }
}
