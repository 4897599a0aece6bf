/*
 * Stand-ins for Unity's animator. Nothing is animated: an Animator holds its controller, its speed
 * and the state it was last told to play, and reports that state back. A RuntimeAnimatorController
 * is a named asset (Resources gives a blank one).
 */
namespace UnityEngine
{
    public partial class RuntimeAnimatorController : Object
    {
    }

    public partial struct AnimatorStateInfo
    {
        internal string m_Name;

        /// <summary>True for the state's own name or its name under the layer ("Base Layer.Name").</summary>
        public bool IsName(string name)
        {
            return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
        }
    }

    public partial class Animator : Behaviour
    {
        string m_State;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        public void Play(string stateName) { m_State = stateName; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_Name = layerIndex == 0 ? m_State : null };
        }
    }
}
