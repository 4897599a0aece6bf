/*
 * Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of the UI components, a MonoBehaviour
 * that is active while it is enabled on an active object.
 */
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}
