/*
 * Stand-in for UnityEngine.EventSystems.EventSystem: the first enabled one is current, and it keeps
 * the selected GameObject that the game sets and reads back. There is no input device, so nothing
 * is selected or clicked by itself.
 */
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        public static EventSystem current { get { return s_Systems.Count > 0 ? s_Systems[0] : null; } }

        public GameObject firstSelectedGameObject { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        protected virtual void OnEnable() { s_Systems.Add(this); }

        protected virtual void OnDisable() { s_Systems.Remove(this); }
    }
}
