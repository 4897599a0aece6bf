/*
 * Stand-ins for UnityEngine's Canvas (how and by which camera the UI is shown), UnityEngine.UI's
 * CanvasScaler (the reference resolution the UI is laid out for) and RectTransformUtility's
 * conversions between a UI element's world space and screen pixels through a camera.
 */
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }

        public Camera worldCamera { get; set; }

        public bool overrideSorting { get; set; }

        /// <summary>True when no canvas above this one holds it.</summary>
        public bool isRootCanvas
        {
            get
            {
                var p = transform.parent;
                return (object)p == null || p.GetComponentInParent<Canvas>() == null;
            }
        }
    }

    public sealed class RectTransformUtility
    {
        RectTransformUtility() { }

        /// <summary>The screen point of a world point: through the camera, or the point itself with no camera.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 p = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(p.x, p.y);
        }

        /// <summary>True when the screen point falls inside the rectangle, seen through the camera.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 world = cam == null ? new Vector3(screenPoint.x, screenPoint.y, 0f) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            Vector3 local = rect.InverseTransformPoint(world);
            return rect.rect.Contains(new Vector2(local.x, local.y));
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }
}
