/// <summary>
/// Animator wrapper whose sprite, Animator and DragonBonesSprite all sit on this object, which is
/// also the pivot. Hit flashes go to the armature; Resume(false) disables the Animator, stops the
/// armature and removes it from the WorldClock.
/// </summary>
public class AnimatorDragonBones : AnimatorBase {

	public DragonBonesSprite DBSprite;

	void Awake () {
		base.Awake ();
	}

	void Start () {
		base.Start ();

		SprRenderer = base.gameObject.GetComponent<UnityEngine.SpriteRenderer> ();
		StateMachine = base.gameObject.GetComponent<UnityEngine.Animator> ();
		PivotObject = base.gameObject;

		DBSprite = base.gameObject.GetComponent<DragonBonesSprite> ();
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
