// Stand-in for the Unity engine: Camera as a holder of its settings, with a simple perspective (or orthographic) model for the point conversions; nothing is rendered.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public bool clearStencilAfterLightingPass { get; set; }

        /// <summary>The texture this camera renders into: its target texture, or a screen-sized stand-in.</summary>
        public RenderTexture activeTexture => targetTexture ?? (screenTexture ??= new RenderTexture(pixelWidth, pixelHeight, 24));
        private RenderTexture screenTexture;

        /// <summary>Stand-in only: how many times Render() was called.</summary>
        public int renderCount { get; private set; }

        private float aspectOverride = float.NaN;

        public float aspect
        {
            get => !float.IsNaN(aspectOverride) ? aspectOverride : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
            set => aspectOverride = value;
        }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Mathf.RoundToInt(Screen.width * rect.width);
        public int pixelHeight => targetTexture != null ? targetTexture.height : Mathf.RoundToInt(Screen.height * rect.height);

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public void Render() => renderCount++;
        /// <summary>
        /// Ignores both buffers, whereas in Unity the camera afterwards renders into them.
        /// </summary>
        public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { }

        // ---- conversions --------------------------------------------------------------------

        private void HalfSize(float distance, out float halfW, out float halfH)
        {
            halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            halfW = halfH * aspect;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            HalfSize(local.z, out float halfW, out float halfH);
            if (Mathf.Abs(halfW) < 1e-12f || Mathf.Abs(halfH) < 1e-12f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + local.x / (2f * halfW), 0.5f + local.y / (2f * halfH), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            HalfSize(position.z, out float halfW, out float halfH);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) =>
            new Vector3(pixelWidth > 0 ? position.x / pixelWidth : 0f, pixelHeight > 0 ? position.y / pixelHeight : 0f, position.z);

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 onNear = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.rotation * Vector3.forward : onNear - transform.position;
            return new Ray(onNear, dir);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
    }
}
