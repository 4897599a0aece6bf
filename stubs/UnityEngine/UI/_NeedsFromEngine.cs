/*
 * What the UI stand-in needs of the engine's Rect and would not build without: its fields, its
 * constructor and Contains (RectTransform.rect, RectTransformUtility). The engine's own file holds
 * the same; drop these at merge.
 */
namespace UnityEngine
{
    public partial struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public bool Contains(Vector2 point) { return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height; }
    }
}
