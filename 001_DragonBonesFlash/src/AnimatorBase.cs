/*
 * Base wrapper over an Animator, a SpriteRenderer and a pivot object, which subclasses fill in
 * during Start. IsCurrentStateName checks layer 0. HitFlash and Resume do nothing unless
 * overridden.
 */
using UnityEngine;

public class AnimatorBase : MonoBehaviour {

	public UnityEngine.Animator StateMachine;            //instance of animator
	public UnityEngine.SpriteRenderer SprRenderer;       //instance of spriterenderer
	public GameObject PivotObject;                 //object where it rotates around

	public void Awake () {

	}

	public void Start () {

	}

	public virtual void Play (string name) {
		StateMachine.Play (name);
	}

	public virtual bool IsCurrentStateName(string name) {
		return StateMachine.GetCurrentAnimatorStateInfo (0).IsName (name);
	}

	public virtual void HitFlash (Color color, float duration) {

	}

	public virtual void Resume (bool willResume) {

	}
}
