/*
 * Steers the hunter boss each physics step toward a target taken from its missiles or guns. It
 * holds the boss near RangeToTarget along the line to the target, follows or flees vertically, and
 * clamps it to the bounds. When it reaches either horizontal bound, it tweens across the room with
 * both weapons off. endSwap then turns weapons back on according to the phase read from
 * HunterBossPhases.
 */
using UnityEngine;

public class HunterBossMovement : MonoBehaviour
{
	public float	RangeToTarget	= 10;
	public float	Speed			= 0.06f;
	public bool		FollowX;
	public bool		RunX;
	public bool		BoundX;
	public float	BoundMinX;
	public float	BoundMaxX;
	
	public bool		FollowY;
	public bool		RunY;
	public bool		BoundY;
	public float	BoundMinY;
	public float	BoundMaxY;
	public Vector3 RoomCenter= new Vector3(28,5);
	private Vector3 _roomCenter= new Vector3(28,5);

	private HunterBossHMissiles	_hMissiles;
	private HunterBossGuns		_guns;
	private HunterBossPhases	_fsm;

	private GameObject			_currentTarget;
	private Rigidbody2D			_rigidBody;
	private Rigidbody2D			_targetBody;
	private SpriteRenderer		_sprite;
	private AnimatorBase        _animatorRig;
	private Vector2				_currentPos;
	private float				_angleToTarget;

	private bool				_swapping;

	// Use this for initialization
	void Start ()
	{
		_hMissiles					= gameObject.GetComponent<HunterBossHMissiles>();
		_guns						= gameObject.GetComponent<HunterBossGuns>();
		_fsm						= gameObject.GetComponent<HunterBossPhases>();
		_rigidBody					= gameObject.GetComponent<Rigidbody2D>();
		_sprite						= gameObject.GetComponent<SpriteRenderer>();
		_animatorRig                = gameObject.GetComponent<AnimatorBase>();
		_currentTarget				= null;
		_targetBody					= null;
		_swapping					= false;

		// Bounds are entered relative to the parent and moved into world space once here. Moving
		// the parent later does not update them.
		BoundMinX					+= gameObject.transform.parent.position.x;
		BoundMaxX					+= gameObject.transform.parent.position.x;
		BoundMinY					+= gameObject.transform.parent.position.y;
		BoundMaxY					+= gameObject.transform.parent.position.y;

		gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath;

	}
	
	// Update is called once per frame
	void Update ()
	{
		if(_rigidBody == null)
			_rigidBody = gameObject.GetComponent<Rigidbody2D>();

		// Once found, the target is kept; the missile launcher's target is preferred over the
		// guns'.
		if(_currentTarget == null)
		{
			_currentTarget = _hMissiles.GetCurrentTarget();
			if(_currentTarget == null)
				_currentTarget = _guns.GetCurrentTarget();
			if(_currentTarget != null)
				_targetBody = _currentTarget.GetComponent<Rigidbody2D>();
		}
	}

	void FixedUpdate()
	{
		if(_currentTarget == null)
			return;
		// While a swap tween runs, physics steering stops so it does not fight the tween.
		if(_swapping)
			return;
		float curX					= _rigidBody.position.x;
		float curY					= _rigidBody.position.y;
		float tarX					= _targetBody.position.x;
		float tarY					= _targetBody.position.y;
		float angleToTarget			 = Mathf.Atan2( tarY - curY, tarX - curX);
		float length				= GOMacros.getDistanceTo(gameObject, _currentTarget);
		float distance;

		_currentPos					= _rigidBody.position;

		// Signed gap to the preferred range: a length of 14 against a range of 10 gives 4, so with
		// Speed 0.06 the boss moves 0.24 units toward the target. A negative gap moves it away,
		// which RunX allows. Both x and y change along the line to the target.
		distance	= (length-RangeToTarget);
		if((RunX && distance < 0) || (FollowX && distance > 0))
		{
			_currentPos.x += distance * Mathf.Cos(angleToTarget) * Speed;
			_currentPos.y += distance * Mathf.Sin(angleToTarget) * Speed;
		}
		// Vertical gap to the target. FollowY closes 6% of it per step and RunY widens it; FollowY
		// wins if both are set.
		distance 					= tarY - _currentPos.y;
		if(FollowY)
			_currentPos.y += distance	* Speed;
		else if(RunY)
			_currentPos.y -= distance	* Speed;

		_currentPos.x				= Mathf.Clamp(_currentPos.x, BoundMinX, BoundMaxX);
		_currentPos.y				= Mathf.Clamp(_currentPos.y, BoundMinY, BoundMaxY);

		// Exact equality works because Clamp returns the bound itself for any value past it. With
		// bounds 0 and 30, hitting 0 tweens the boss to x = 22 over 4 s.
		if(_currentPos.x == BoundMinX)
		{
			_swapping = true;
			_guns.Activate(false);
			_hMissiles.Activate(false);
			_animatorRig.Play("Move");
			LeanTween.move(gameObject, new Vector3(BoundMaxX-8,_currentPos.y, 0), 4).setEase( LeanTweenType.easeOutSine ).setOnComplete(endSwap);
		}
		if(_currentPos.x == BoundMaxX)
		{
			_swapping = true;
			_guns.Activate(false);
			_hMissiles.Activate(false);
			_animatorRig.Play("Move");
			LeanTween.move(gameObject, new Vector3(BoundMinX+8,_currentPos.y, 0), 4).setEase( LeanTweenType.easeOutSine ).setOnComplete(endSwap);
		}

		// This still runs on the step that starts a swap; later steps return early until endSwap.
		_rigidBody.MovePosition(_currentPos);

		// The sprite faces left whenever the target lies to the left (cos < 0).
		_sprite.flipX				= Mathf.Cos(angleToTarget) < 0;
	}

	private void endSwap()
	{
		_swapping = false;
		_animatorRig.Play("Idle");
		// Phases 2, 4 and 5 resume the guns and phase 3 resumes the missiles. Any other phase
		// leaves both off.
		if(_fsm.Phase == 2 || _fsm.Phase == 4 || _fsm.Phase == 5 )
		{
			_guns.Activate(true);	
		}
		else if(_fsm.Phase == 3)
		{
			_hMissiles.Activate(true);
		}

	}

	public void EntityOnDeath(Bullet bullet)
	{
		// Cancelling tweens also stops a swap in progress, so endSwap never runs after death.
		LeanTween.cancel(this.gameObject);
		this.enabled = false;
	}
}
