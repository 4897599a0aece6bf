/*
 * Replaces a GameObject's SpriteRenderer image with a DragonBones armature that the factory builds
 * in Start and that is parented as a child named Armature. The play methods drive the armature's
 * animation and share _queuedAnimations as a token that cancels any follow-up queued by PlayOnce
 * with a next name. Each frame, Update copies the parent sprite's flip, sorting and tint onto the
 * armature. Armatures not tagged Player leave the WorldClock once their sprite has stayed unseen
 * for a second, and rejoin it when the sprite shows again.
 */
using System;
using System.Collections;
using DragonBonesFlash;
using UnityEngine;
using UnityEngine.Rendering;

public class DragonBonesSprite : MonoBehaviour {

	public string DefaultAnimation = null;                              //each armature has default animation values

	public string DragonBonesPath;                                      //DB asset path

	public string[] AnimationNames;                                     //callback animation names

	public Vector3 OffsetPos = Vector3.zero;                            //position offset from spritesheet pivot

	public Vector3 Scale = new Vector3(1, 1, 1);                        //scale of armature

	private GameObject _armatureObject = null;                          //object of armature on prefab

	private Armature _dbArmature = null;                                //armature on clock

	private Renderer _armatureRenderer;

	private SpriteRenderer _parentSprite = null;

	private Animator _animator = null;
	private RuntimeAnimatorController _controller = null;

	/// <summary>
	/// Holds 1 or -1 and multiplies Scale.x, so the armature mirrors the parent sprite's flipX.
	/// </summary>
	private float _flipSign;

	private Vector3 _flipScale = new Vector3();

	private String _lastAnimation;

	/// <summary>
	/// True while the armature is on the WorldClock. Update clears it as soon as the sprite goes
	/// unseen, which starts the one-second grace period.
	/// </summary>
	private bool _inClock;

	/// <summary>
	/// Token for waitAnimation: PlayOnce with a next name increments it, while the other play and
	/// stop calls set it to 0, so a waiting coroutine whose number no longer matches gives up.
	/// </summary>
	private int _queuedAnimations;

	/// <summary>
	/// Fade-in time that the play methods pass to gotoAndPlay; Start sets it to -1 and
	/// SetBlendTimes changes it.
	/// </summary>
	private float _blendTimes;

	void Awake () {

	}

	void OnDestroy () {
		DragonBonesFactory.Instance.RemoveArmature (DragonBonesPath, _dbArmature);
		Debug.Log ("DragonBonesSprite Destroyed " + DragonBonesPath + " list " + WorldClock.clock.listSize());

	}

	void Start () {
	    _dbArmature = DragonBonesFactory.Instance.CreateArmature(DragonBonesPath);                              //call singleton factory to build armature and get reference to it

		_armatureObject = (_dbArmature.getDisplay() as UnityArmatureDisplay).Display;                           //set creating armature's display
		_armatureObject.name = "Armature";
		_armatureObject.transform.SetParent (this.gameObject.transform);
		// OffsetPos.z and Scale.z are not used; both local position z and scale z are fixed at 1.
		_armatureObject.transform.localPosition = new Vector3 (OffsetPos.x, OffsetPos.y, 1);
		_armatureObject.transform.localScale = new Vector3 (Scale.x, Scale.y, 1);
		_armatureObject.transform.localRotation = new Quaternion ();

		_inClock = true;

		if ((DefaultAnimation != null) && (DefaultAnimation.Length > 0) && (_dbArmature != null)) {          //first play the default animation
			_dbArmature.getAnimation().gotoAndPlay(DefaultAnimation, -1, -1, 0);
		}

		//hide sprite from parent object
		_parentSprite = gameObject.GetComponent<SpriteRenderer> ();
		// Only the sprite is cleared. The SpriteRenderer itself stays so that Update can keep
		// reading its flipX, sorting, color and visibility.
		_parentSprite.sprite = null;

		_armatureRenderer = _armatureObject.GetComponent<Renderer>();
		_animator = gameObject.GetComponent<Animator>();
		if (_animator != null) {
			_controller = _animator.runtimeAnimatorController;
		}

		_blendTimes = -1;

		_queuedAnimations = 0;

		// Replaces any inspector value with the names the built armature actually has.
		AnimationNames = _dbArmature.getAnimation().getAnimationList().ToArray ();
	}

	public void HitFlash(Color color, float duration) {
		if (_armatureObject.GetComponent<FillSpriteColor>() != null) {
			Destroy(_armatureObject.GetComponent<FillSpriteColor>());
		}
		_armatureObject.AddComponent<FillSpriteColor>().Init(color, duration);
	}

	public void PlayAnimation(String name) {

		_lastAnimation = name;

		if (_dbArmature != null) {
			_queuedAnimations = 0;
			_dbArmature.getAnimation().gotoAndPlay(name, _blendTimes, -1, 0);
		}
	}

	/// <summary>
	/// Differs from PlayAnimation only in the last gotoAndPlay argument, the play count, which is 1
	/// instead of 0.
	/// </summary>
	public void PlayOnce(String name) {
		_lastAnimation = name;

		if (_dbArmature != null) {
			_queuedAnimations = 0;
			_dbArmature.getAnimation().gotoAndPlay(name, _blendTimes, -1, 1);
		}
	}

	/// <summary>
	/// Plays name once, then switches to next when it completes, using a coroutine tagged with the
	/// incremented counter. Example: the counter goes from 0 to 1; if PlayAnimation runs in the
	/// meantime, the counter is reset to 0, the coroutine sees 0 != 1 and exits without playing
	/// next.
	/// </summary>
	public void PlayOnce(string name, string next) {
		
		_lastAnimation = name;

		if (_dbArmature != null) {
			//force to play question animation
			_dbArmature.getAnimation().gotoAndPlay(name, _blendTimes, -1, 1);

			//start coroutine for waiting for animation end
			StartCoroutine(waitAnimation(name, next, ++_queuedAnimations));
		}
	}

	/// <summary>
	/// Checks at the end of every frame until the last animation state completes or the token
	/// changes. Only the still-current request plays next, with a 0.05 fade-in, and then clears the
	/// counter.
	/// </summary>
	IEnumerator waitAnimation(string current, string next, int token) {
		while (!_dbArmature.getAnimation().getLastAnimationState().getIsComplete () && (_queuedAnimations == token)) {
			yield return new WaitForEndOfFrame ();
		}

		if (_queuedAnimations == token) {
			_queuedAnimations = 0;
			_lastAnimation = next;
			_dbArmature.getAnimation ().gotoAndPlay (next, 0.05f, -1, -1);
		}
	}

	/// <summary>
	/// Does nothing if name is already the last animation recorded, so calling it every frame keeps
	/// one loop running instead of restarting it.
	/// </summary>
	public void PlayAnimationLoop(String name) {
		if (_lastAnimation != name) {
			_lastAnimation = name;

			if (_dbArmature != null) {
				_queuedAnimations = 0;
				_dbArmature.getAnimation ().gotoAndPlay(name, _blendTimes, -1, 0);
			}
		}
	}

	/// <summary>
	/// Shows name stopped at the point given by prog, and also cancels any queued follow-up.
	/// </summary>
	public void PlayAnimationProgress(String name, float prog) {
		if (_dbArmature != null) {
			_queuedAnimations = 0;
			_dbArmature.getAnimation().gotoAndStop (name, 0, prog, 0);
		}
	}

	public void StopAnimation() {
		if (_dbArmature != null) {
			_queuedAnimations = 0;
			_dbArmature.getAnimation ().stop();
		}
	}

	/// <summary>
	/// Cancels any queued follow-up and hides the armature through SetArmatureVisible.
	/// </summary>
	public void PlayDeathRemoveArmature() {
		_queuedAnimations = 0;

		SetArmatureVisible(false);
	}

	public void SetArmatureVisible(bool visible) {
		GOMacros.SetVisible (_armatureObject, visible);
		GOMacros.SetColor (_armatureObject, 0, 0, 0, 0);
	}

	public void ActivateArmature(bool b) {
		// Clearing _lastAnimation makes the next PlayAnimationLoop call play even if it repeats
		// the previous name.
		_lastAnimation = "";
	}

	/// <summary>
	/// Adding the armature to the WorldClock or removing it resumes or pauses it. The Animator
	/// speed is set to 1 or 0 to match, so the state machine pauses along with it.
	/// </summary>
	public void EnableWorldClock(bool enable) {
		if (enable) {
			WorldClock.clock.add (_dbArmature);

			if (_animator != null) {
				_animator.speed = 1f;
			}
		} else {
			WorldClock.clock.remove (_dbArmature);

			if (_animator != null) {
				_animator.speed = 0;
			}
		}
	}

	void Update () {
		//hide sprite from parent object
		if (_parentSprite == null) {
			_parentSprite = gameObject.GetComponent<SpriteRenderer> ();
			_parentSprite.sprite = null;
		}

		if (_parentSprite == null || _armatureObject == null || _armatureRenderer == null) {
			return;
		}

		// Example: with flipX true and Scale.x of 2, the armature's local x scale becomes -2.
		_flipSign = _parentSprite.flipX ? -1 : 1;

		_flipScale.x = Scale.x * _flipSign;
		_flipScale.y = Scale.y;
		_flipScale.z = 1;
		_armatureObject.transform.localScale = _flipScale;

		// Copying sorting layer, order and color keeps the armature drawn where the hidden sprite
		// would be, tinted the same way.
		_armatureRenderer.sortingLayerName = _parentSprite.sortingLayerName;
		_armatureRenderer.sortingOrder = _parentSprite.sortingOrder;
		_armatureRenderer.material.color = _parentSprite.color;

		// The player's armature is never paused here. The first unseen frame clears _inClock, so
		// only one delayed check is scheduled. After 1 second the armature leaves the clock only
		// if the sprite is still unseen; otherwise _inClock is set back to true.
		if ((_parentSprite != null) && !_parentSprite.isVisible && (this.gameObject.tag != "Player")) {
			if (_inClock) {
				_inClock = false;
				LeanTween.delayedCall (this.gameObject, 1f, () => {
					if ((_parentSprite != null) && !_parentSprite.isVisible) {
						EnableWorldClock (false);		
					} else {
						_inClock = true;
					}
				} );
			}
		} else {
			// The sprite is visible again after being taken off the clock, so the armature is put
			// back once.
			if (!_inClock) {
				_inClock = true;
				EnableWorldClock (true);
			}
		}
	}

	public String GetLastAnimation() {
		return _lastAnimation;
	}

	public void SetBlendTimes(float blendTimes) {
		_blendTimes = blendTimes;
	}

	public GameObject GetArmatureObject () {
		return _armatureObject;
	}



}
