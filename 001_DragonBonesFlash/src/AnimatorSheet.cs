/// <summary>
/// Sprite-sheet animator wrapper that uses this object's own components; Resume only enables or
/// disables the Animator.
/// </summary>
public class AnimatorSheet : AnimatorBase {

	void Awake () {
		base.Awake ();
	}

	void Start () {
		base.Start ();

		SprRenderer = base.gameObject.GetComponent<UnityEngine.SpriteRenderer> ();
		StateMachine = base.gameObject.GetComponent<UnityEngine.Animator> ();
		PivotObject = base.gameObject;
	}

	public override void Resume(bool willResume) {
		StateMachine.enabled = willResume;
	}
}
