/// <summary>
/// Animator wrapper for a rig whose sprite, Animator and DragonBonesSprite sit on a PlayerSprite
/// child of a HeadRotation child, which serves as the pivot. Start finds both children by name, so
/// they must exist. Resume(false) disables the Animator, stops the armature and removes it from the
/// WorldClock; Resume(true) reverses this.
/// </summary>
public class AnimatorAliens : AnimatorBase {
	public UnityEngine.GameObject HeadRotation;
	public UnityEngine.GameObject PlayerSprite;
	public DragonBonesSprite DBSprite;

	void Awake () {
		base.Awake ();
	}

	void Start () {
		base.Start ();

		HeadRotation = this.gameObject.transform.Find ("HeadRotation").gameObject;
		PlayerSprite = HeadRotation.transform.Find ("PlayerSprite").gameObject;

		SprRenderer = PlayerSprite.GetComponent<UnityEngine.SpriteRenderer> ();
		StateMachine = PlayerSprite.GetComponent<UnityEngine.Animator> ();

		PivotObject = HeadRotation;

		DBSprite = PlayerSprite.GetComponent<DragonBonesSprite> ();
	}

	public override void HitFlash(UnityEngine.Color color, float duration) {
		DBSprite.HitFlash (color, duration);
	}

	public override void Resume(bool willResume) {
		StateMachine.enabled = willResume;

		if (!willResume) {
			DBSprite.StopAnimation ();
		}

		DBSprite.EnableWorldClock (willResume);
		DBSprite.ActivateArmature (willResume);
	}
}
