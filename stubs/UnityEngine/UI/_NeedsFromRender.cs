/*
 * What the UI stand-in needs of the rendering stand-in and would not build without: the camera's
 * point conversions (RectTransformUtility) and a sprite's texture size (Image.SetNativeSize). The
 * rendering stand-in's own files hold the same; drop these at merge.
 */
namespace UnityEngine
{
    public partial class Camera
    {
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public partial class Texture
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class Sprite
    {
        public Texture2D texture { get { return null; } }
    }
}
