/*
 * RectTransform's layout members beyond the fields the engine keeps: its rectangle, the size that
 * its anchors give it inside its parent's rectangle plus sizeDelta, placed against its pivot.
 */
namespace UnityEngine
{
    public sealed partial class RectTransform
    {
        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z); }
            set { localPosition = value; }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                var p = parent as RectTransform;
                if ((object)p != null)
                {
                    Rect pr = p.rect;
                    size += Vector2.Scale(new Vector2(pr.width, pr.height), anchorMax - anchorMin);
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }
}
