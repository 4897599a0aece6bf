/*
 * What the rendering stand-in needs of the engine's value types and would build without: Bounds'
 * storage and its constructor (Sprite.bounds). The engine's own file holds the same; drop these at
 * merge.
 */
namespace UnityEngine
{
    public partial struct Bounds
    {
        Vector3 m_Center;
        Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }
    }
}
