/*
 * Stand-ins for UnityEngine.UI's ScrollRect, which holds the scroll position that the game sets
 * and eases, and Mask, which marks the area that clips its children.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public float elasticity { get; set; } = 0.1f;

        public float horizontalNormalizedPosition { get; set; }

        public float verticalNormalizedPosition { get; set; }
    }

    public class Mask : UIBehaviour
    {
    }
}
