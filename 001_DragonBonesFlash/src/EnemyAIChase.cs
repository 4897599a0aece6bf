/*
 * Drives an enemy that patrols, halts when the base class's range check finds a target, and walks
 * back toward that target once it leaves range, jumping at edges and walls to follow it.
 * _resetTime is a shared cooldown that Update counts down each frame and that the range, reverse
 * and jump methods set, so the collision callbacks cannot act again for a fraction of a second.
 * Start must call base.Start first, because that fetches _control2D, which the subscriptions here
 * use.
 */
using UnityEngine;

// DESC: Class that controls enemy behaviour when the player is outside range
public class EnemyAIChase : EnemyAIBase {

	public float JumpVel = 15.0f;
	
	/// <summary>
	/// Seconds left before callbacks may act again; zero means ready.
	/// </summary>
	private float _resetTime;
	/// <summary>
	/// Set only in resetInRange and never cleared here, so after the first detection, edges and
	/// walls lead to jumpChase instead of a plain turn.
	/// </summary>
	private bool _hasTarget;
	/// <summary>
	/// Kept for jumpChase and the damage handlers, which do nothing while it is null.
	/// </summary>
	private GameObject _lastTarget;

	// Call AIBase Initialialize
	private void Awake() { 
		base.Awake();
	}

	// Use this for initialization
	private void Start () {
		base.Start();
		
		_control2D.setUseGravity(true);
		_walkSpeed = DefaultWalk;
		_control2D.setVelocityX(_walkSpeed);

		// Bind enemy death to events
		if (gameObject.GetComponent<Entity>()) {
			gameObject.GetComponent<Entity>().EntityOnHealthDamage -= base.EntityOnHealthDamage;
			gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
			gameObject.GetComponent<Entity>().EntityOnShieldDamage += EntityOnShieldDamage;
		}
		
		_control2D.CCLeftEdgeCheck += CCLeftEdgeCheck;
		_control2D.CCRightEdgeCheck += CCRightEdgeCheck;
		_control2D.CCLeftWallCheck += CCLeftWallCheck;
		_control2D.CCRightWallCheck += CCRightWallCheck;
	}

	// Called every frame
	private void Update() {
		// Clamped at zero so the exact comparisons with 0.0f elsewhere can succeed.
		_resetTime = Mathf.Max(0.0f, _resetTime - Time.deltaTime);

		if (IsFlying && !_hasTarget) {
			// Untargeted flyers patrol 15 units either side of the start; with start x=10, moving
			// left turns back at x<=-5.
			if (gameObject.transform.position.x <= _startPosition.x - 15.0f && _walkSpeed < 0.0f) { reverseWalk(); }
			if (gameObject.transform.position.x >= _startPosition.x + 15.0f && _walkSpeed > 0.0f) { reverseWalk(); }
		}
	}

	// Chase target
	protected override void resetInRange() {
		// Requiring a nonzero speed means only the first detection halts the enemy; later calls do
		// nothing until resetOutRange gives it a speed again.
		if (_resetTime == 0.0f && _walkSpeed != 0.0f && !_isFiring) {
			_resetTime = 0.1f;
			GOMacros.drawRayTo(gameObject, _currentTarget, Color.blue);
			_walkSpeed = 0.0f;
			_control2D.setVelocityX(_walkSpeed);
			playAnimation("Walk");
			_hasTarget = true;
			_lastTarget = _currentTarget;
		}
	}

	// Chase outside AI range
	protected override void resetOutRange() {
		if (_resetTime == 0.0f && !_isFiring) {
			_resetTime = 1.0f;
			GOMacros.drawRayTo(gameObject, _currentTarget, Color.red);
			// The sign of the cosine picks the side: an angle of 150° gives cos -0.87, so the
			// enemy walks left.
			float sX = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _currentTarget) * Mathf.Deg2Rad));
			_walkSpeed = Mathf.Abs(DefaultWalk) * sX;
			// Moves at 75% speed, but _walkSpeed keeps the full value for later reverses and
			// resumes.
			_control2D.setVelocityX(_walkSpeed * 0.75f);
			
			// Jumps only when standing on ground and not already rising.
			if (_control2D.GetVelocity().y < 1.0f && !IsFlying && _control2D.FrameCollisions.below) {
				_control2D.setVelocityY(JumpVel);
				playAnimation("Jump");
			}

			flipSprite();
			playAnimation("Walk");
		}
	}

	// Reverses walk direction
	private void reverseWalk() {
		if (_isFiring || _resetTime > 0.0f) { return; }

		_resetTime = 0.5f;
		
		// Negating zero would stay zero, so DefaultWalk is restored first and the result is
		// -DefaultWalk.
		if (_walkSpeed == 0.0f) { _walkSpeed = DefaultWalk; }
		
		_walkSpeed *= -1;
		_control2D.setVelocityX(_walkSpeed);
		
		flipSprite();
		playAnimation("Walk");
		
		DebugExtension.DebugCircle(gameObject.transform.position, Vector3.forward, Color.yellow, 0.33f, 0.16f, true);
	}

	// Check for collision with right edge
	private void CCRightEdgeCheck(GameObject wall) {	
		if (_walkSpeed > 0.0f && !_hasTarget && _resetTime == 0.0f) { reverseWalk(); }
		else if (_hasTarget && _resetTime == 0.0f) { jumpChase(); }
	}

	// Check for collision with left eadge
	private void CCLeftEdgeCheck(GameObject wall) {
		if (_walkSpeed < 0.0f && !_hasTarget && _resetTime == 0.0f) { reverseWalk(); }
		else if (_hasTarget && _resetTime == 0.0f) { jumpChase(); }
	}

	// Check for collision with right wall
	private void CCRightWallCheck(GameObject wall) {
		// Colliders named EnemyCollider block the jump, so the enemy turns instead.
		bool hitEnemy = wall.name == "EnemyCollider";
		
		if (_walkSpeed > 0.0f && !_hasTarget) { reverseWalk(); }
		else if (_hasTarget && _resetTime == 0.0f && !hitEnemy) { jumpChase(); }
		else { reverseWalk(); }
	}

	// Check for collision with left wall
	private void CCLeftWallCheck(GameObject wall) {
		bool hitEnemy = wall.name == "EnemyCollider";

		if (_walkSpeed < 0.0f && !_hasTarget) { reverseWalk(); }
		else if (_hasTarget && _resetTime == 0.0f && !hitEnemy) { jumpChase(); }
		else { reverseWalk(); }
	}
	
	// Jump to get to target location
	private void jumpChase() {
		if (_lastTarget == null) { return; }

		float sX1 = Mathf.Sign(_walkSpeed);
		float sX2 = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		
		if (sX1 != sX2) { reverseWalk(); DebugExtension.DebugCircle(gameObject.transform.position, Vector3.forward, Color.cyan, 0.33f, 0.16f, true); }

		// Set after the reverse check, since reverseWalk refuses to act while the cooldown is
		// nonzero.
		_resetTime = 0.2f;
		
		if (!IsFlying) {
			_control2D.setVelocityY(JumpVel);
			// Jumps at 1.5 times the default speed toward the target, e.g. 5 becomes 7.5 or -7.5,
			// whatever reverseWalk did.
			_walkSpeed = DefaultWalk * 1.5f * sX2;
			_control2D.setVelocityX(_walkSpeed);
			flipSprite();
			playAnimation("Jump");
			DebugExtension.DebugCircle(gameObject.transform.position, Vector3.forward, Color.gray, 0.33f, 0.16f, true);
		}
	}

	// Play AI damage animation
	protected override void EntityOnHealthDamage(Bullet bullet) {
		playAnimation("Hit");
		
		if (_lastTarget == null) { return; }
		
		// Turns to face the last target when hit from behind it.
		float sX1 = Mathf.Sign(_walkSpeed);
		float sX2 = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));

		if (sX1 != sX2) { reverseWalk(); }
	}

	// Play shield damage animation
	protected void EntityOnShieldDamage(Bullet bullet) {
		if (_lastTarget == null) { return; }

		float sX1 = Mathf.Sign(_walkSpeed);
		float sX2 = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		
		if (sX1 != sX2) { reverseWalk(); }
	}
}
