/*
 * Stand-in for UnityEngine.Camera: an orthographic camera that draws nothing. Camera.main is the
 * first enabled camera on an active object tagged MainCamera. Its view is orthographicSize high
 * (half-height, world units) and aspect times that wide, centred on the camera's position; its
 * pixel size is its target texture's, else the Screen's. World and screen points convert through
 * that view.
 */
namespace UnityEngine
{
    public partial class Camera
    {
        float m_Aspect = -1f;

        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        /// <summary>Width over height: the pixel size's until set.</summary>
        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; }
            set { m_Aspect = value; }
        }

        /// <summary>The shader that replaces the objects' own when this camera renders; nothing renders.</summary>
        internal Shader m_ReplacementShader;

        public void SetReplacementShader(Shader shader, string replacementTag) { m_ReplacementShader = shader; }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfW = orthographicSize * aspect;
            return new Vector3((local.x / halfW + 1f) * 0.5f * pixelWidth, (local.y / orthographicSize + 1f) * 0.5f * pixelHeight, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfW = orthographicSize * aspect;
            var local = new Vector3((position.x / pixelWidth * 2f - 1f) * halfW, (position.y / pixelHeight * 2f - 1f) * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>True when a box (centre and half-size, world space) overlaps this camera's view.</summary>
        internal bool Sees(Vector3 centre, Vector3 extents)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (centre - transform.position);
            return Mathf.Abs(local.x) <= orthographicSize * aspect + extents.x && Mathf.Abs(local.y) <= orthographicSize + extents.y;
        }
    }
}
