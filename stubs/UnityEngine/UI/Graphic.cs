/*
 * Stand-ins for UnityEngine.UI's graphics: Graphic (colour, material, raycast target), Text and
 * Image. They hold what the game sets and give it back; nothing is drawn.
 */
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public virtual Material material { get; set; }

        public virtual bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

        public int resizeTextMinSize { get; set; } = 10;

        public int resizeTextMaxSize { get; set; } = 40;

        public bool resizeTextForBestFit { get; set; }

        public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        public Sprite sprite { get; set; }

        public Type type { get; set; } = Type.Simple;

        /// <summary>Sizes the element to its sprite's pixels, its anchors drawn together.</summary>
        public void SetNativeSize()
        {
            var rt = rectTransform;
            if (sprite == null || (object)rt == null) return;
            rt.anchorMax = rt.anchorMin;
            // The size comes from the sprite's whole texture here; Unity uses the sprite's own
            // rectangle, which differs for a sprite cut from a larger texture.
            rt.sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
        }
    }
}
