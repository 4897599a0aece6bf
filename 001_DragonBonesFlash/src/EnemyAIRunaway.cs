using UnityEngine;

// DESC: Class that controls enemy behaviour when the player is outside range
public class EnemyAIRunaway : EnemyAIBase {

	private float _resetTime;
	private bool _hasTarget;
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
		_resetTime = Mathf.Max(0.0f, _resetTime - Time.deltaTime);
	}
	
	// Reset variables when target enters range - to be implemented in subclass
	protected override void resetInRange() {
		if (_resetTime == 0.0f && _walkSpeed != 0 && !_isFiring) {
			_resetTime = 0.1f;
			GOMacros.drawRayTo(gameObject, _currentTarget, Color.blue);
			_walkSpeed = 0.0f;
			_control2D.setVelocityX(_walkSpeed);
			playAnimation("Walk");
			flipSprite();
			_hasTarget = true;
			_lastTarget = _currentTarget;
		}
	}

	// Reset variables when target exits range - to be implemented in subclass
	protected override void resetOutRange() {
		if (_resetTime == 0.0f && !_isFiring) {
			_resetTime = 1.0f;
			GOMacros.drawRayTo(gameObject, _currentTarget, Color.red);
			_walkSpeed = Mathf.Abs(DefaultWalk) * -1 * Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _currentTarget) * Mathf.Deg2Rad));
			_control2D.setVelocityX(_walkSpeed);
			
			if (_control2D.GetVelocity().y < 1.0f && !IsFlying && _control2D.FrameCollisions.below) {
				_control2D.setVelocityY(15.0f);
				playAnimation("Jump");
			}
			
			flipSprite();
			playAnimation("Walk");
			
			_currentTarget = null;
		}
	}

	// Reverses walk direction
	private void reverseWalk() {
		if (_isFiring || _resetTime > 0.0f) { return; }

		_resetTime = 0.5f;
		
		if (_walkSpeed == 0.0f) { _walkSpeed = DefaultWalk; }
		
		_walkSpeed *= -1;
		_control2D.setVelocityX(_walkSpeed);
		
		flipSprite();
		playAnimation("Walk");
	}

	// Check for collision with right edge
	private void CCRightEdgeCheck(GameObject wall) {	
		if (_walkSpeed > 0.0f && _resetTime == 0.0f) { reverseWalk(); }
		if (_hasTarget && _resetTime == 0.0f) { jumpRun(); }
	}
	
	// Check for collision with left eadge
	private void CCLeftEdgeCheck(GameObject wall) {
		if (_walkSpeed < 0.0f && _resetTime == 0.0f) { reverseWalk(); }
		if (_hasTarget && _resetTime == 0.0f) {  jumpRun(); }
	}
	
	// Check for collision with right wall
	private void CCRightWallCheck(GameObject wall) {
		bool hitEnemy = wall.name == "EnemyCollider";
		
		// Chasing player, hit wall while running away - turn back and follow player
		if (_walkSpeed > 0.0f) { reverseWalk(); }
		if (_hasTarget && _resetTime == 0.0f && !hitEnemy) { jumpRun(); }
		else { reverseWalk(); }
	}
	
	// Check for collision with left wall
	private void CCLeftWallCheck(GameObject wall) {
		bool hitEnemy = wall.name == "EnemyCollider";
		
		// Chasing player, hit wall while running away - turn back and follow player
		if (_walkSpeed < 0.0f) { reverseWalk(); }
		if (_hasTarget && _resetTime == 0.0f && !hitEnemy) { jumpRun(); }
		else { reverseWalk(); }
	}
	
	// Run to get to target location
	private void jumpRun() {
		if (_lastTarget == null) { return; }
		
		_resetTime = 0.2f;
		
		if (!IsFlying) {
			_control2D.setVelocityY(15.0f);
			playAnimation("Jump");
		}
		
		float sX1 = Mathf.Sign(_walkSpeed);
		float sX2 = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		
		if (sX1 == sX2) { _resetTime = 0.0f; reverseWalk(); }
	}
	
	// Play AI damage animation
	protected void EntityOnHealthDamage(Bullet bullet) {
		playAnimation("Hit");
		
		if (_lastTarget == null) { reverseWalk(); }
		else {
			float sX1 = Mathf.Sign(_walkSpeed);
			float sX2 = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));

			if (sX1 == sX2) { reverseWalk(); }
		}
	}

	// Play shield damage animation
	protected void EntityOnShieldDamage(Bullet bullet) {
		if (_lastTarget == null) { reverseWalk(); }
		else {
			float sX1 = Mathf.Sign(_walkSpeed);
			float sX2 = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
			
			if (sX1 == sX2) { reverseWalk(); }
		}
	}
}
