/*
 * Stand-ins for the event data that UnityEngine.EventSystems hands to its handlers. The game reads
 * none of their fields.
 */
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}
