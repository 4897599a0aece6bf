/*
 * Stand-ins for UnityEngine.UI's selectables: Selectable (interactable, navigation: the explicit
 * neighbour, or with automatic navigation the nearest active one in that direction), Button, whose
 * onClick runs its listeners when invoked, and Dropdown's chosen value.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }

        public Selectable selectOnUp { get; set; }

        public Selectable selectOnDown { get; set; }

        public Selectable selectOnLeft { get; set; }

        public Selectable selectOnRight { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };

        /// <summary>
        /// The direction is the world axis as given; Unity first turns it by the element's
        /// rotation, so the two can pick different neighbours for a rotated element.
        /// </summary>
        public Selectable FindSelectableOnUp() { return FindSelectable(navigation.selectOnUp, Vector3.up, Navigation.Mode.Vertical); }

        public Selectable FindSelectableOnDown() { return FindSelectable(navigation.selectOnDown, Vector3.down, Navigation.Mode.Vertical); }

        public Selectable FindSelectableOnLeft() { return FindSelectable(navigation.selectOnLeft, Vector3.left, Navigation.Mode.Horizontal); }

        public Selectable FindSelectableOnRight() { return FindSelectable(navigation.selectOnRight, Vector3.right, Navigation.Mode.Horizontal); }

        Selectable FindSelectable(Selectable explicitTarget, Vector3 direction, Navigation.Mode axis)
        {
            if (navigation.mode == Navigation.Mode.Explicit) return explicitTarget;
            if ((navigation.mode & axis) == 0) return null;
            Selectable best = null;
            float bestScore = 0f;
            foreach (var other in FindObjectsOfType<Selectable>())
            {
                if (other == this || !other.interactable || !other.isActiveAndEnabled || other.navigation.mode == Navigation.Mode.None) continue;
                Vector3 offset = other.transform.position - transform.position;
                float along = Vector3.Dot(direction, offset);
                if (along <= 0f) continue;
                float score = along / offset.sqrMagnitude;
                if (score > bestScore) { bestScore = score; best = other; }
            }
            return best;
        }

        /// <summary>Called when the selection leaves this element; it only changes the element's look, and nothing is drawn.</summary>
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Dropdown : Selectable
    {
        public int value { get; set; }
    }
}
