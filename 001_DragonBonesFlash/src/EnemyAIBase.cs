using UnityEngine;
using System.Collections;

// DESC: Base class for enemy movement
public class EnemyAIBase : MonoBehaviour {
	protected CollisionControl2D _control2D;
	protected Vector2 _spriteOffset;

	protected float _aiRange = 3.0f;

	public float DefaultWalk = 5.0f;
	public bool IsFlying = false;
	public float DefaultFlight = 3.0f;
	public float MinHeight = 0.0f;
	public float MaxHeight = 10.0f;

	protected GameObject _currentTarget;
	protected AnimatorBase _animatorRig;
	protected Vector3 _startPosition;
	
	protected float _prevWalkSpeed;
	protected float _walkSpeed;
	protected bool _isFiring = false;
	protected float _flightSpeed;

	protected void Awake() {
	}

	// Use this for initialization
	protected void Start () {
		_control2D = gameObject.GetComponent<CollisionControl2D>();
		_animatorRig = gameObject.GetComponentInChildren<AnimatorBase>();
		_currentTarget = null;
		_spriteOffset = TargetFunctions.getSpriteOffset(gameObject);
		_flightSpeed = DefaultFlight;

		_isFiring = false;

		StartCoroutine(AIUpdateRoutine());

		_startPosition = gameObject.transform.position;

		MinHeight = _startPosition.y + MinHeight;
		MaxHeight = _startPosition.y + MaxHeight;

		// Bind enemy death to events
		if (gameObject.GetComponent<Entity>()) {
			gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
			gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath;
		}
		
		_control2D.CCFloorCheck += CCFloorCheck;
		_control2D.CCCeilingCheck += CCCeilingCheck;
	}

	protected void OnEnable() {
		playAnimation("Walk");
	}

	private IEnumerator AIUpdateRoutine() {
		while(true) { 
			if (enabled)
				AIUpdate(); 
			yield return new WaitForSeconds(0.16f);
		}
	}
	
	// AI update, called every tick
	private void AIUpdate() {
		// Check for collision with map bounds and flip
		if (IsFlying && _control2D.UseGravity) {
			_control2D.setUseGravity(false);
			_control2D.setVelocityY(_flightSpeed);
		}

		if (IsFlying) {
			if (gameObject.transform.position.y <= MinHeight) { CCFloorCheck(null); }
			if (gameObject.transform.position.y >= MaxHeight) { CCCeilingCheck(null); }
		}

		if (_currentTarget == null) { checkPlayerInRange(); }
		else { checkPlayerOutRange(); }
	}

	// AI range check
	protected void checkPlayerInRange() {
		// Detect targets within range
		float x = gameObject.transform.position.x + _spriteOffset.x;
		float y = gameObject.transform.position.y + _spriteOffset.y;

		int mask = TargetFunctions.getTargetMask(gameObject);

		float range = _aiRange;

		Collider2D[] targets = Physics2D.OverlapCircleAll(new Vector2(x, y), range, mask);
		
		// Debug detection circle
		DebugExtension.DebugCircle(new Vector3(x, y, 0), Vector3.forward, Color.green, range, 0.16f, true);
		
		// Check enemy is BoxCollider
		foreach (Collider2D target in targets) {
			if (!(target as BoxCollider2D)) { continue; }

			// Get angle to target
			Vector2 targetOffset = TargetFunctions.getSpriteOffset(target.gameObject);
			float tx = target.gameObject.transform.position.x + targetOffset.x;
			float ty = target.gameObject.transform.position.y + targetOffset.y;
			float tAngle = Mathf.Atan2((ty - y), (tx - x));
			float tDegree = Mathf.Rad2Deg * tAngle;

			// Get distance to target
			float distance = Mathf.Sqrt(Mathf.Pow((ty - y), 2) + Mathf.Pow((tx - x), 2));
			
			// Raycast to target
			bool isReachable = TargetFunctions.checkLineOfSight(gameObject, target, new Vector2(x, y), tDegree, distance);
			
			// Check for line of sight
			if (TargetFunctions.isValidTarget(gameObject, target, false)
			    && TargetFunctions.isValidAngle(gameObject, tDegree, 180.0f)
			    && isReachable) {
				_currentTarget = target.gameObject;
				resetInRange();
			}
		}
	}

	// Reset variables when target enters range - to be implemented in subclass
	protected virtual void resetInRange() { }

	// Check when target is out of range
	private void checkPlayerOutRange() {
		// Detect targets within range
		float x = gameObject.transform.position.x + _spriteOffset.x;
		float y = gameObject.transform.position.y + _spriteOffset.y;

		Vector2 targetOffset = TargetFunctions.getSpriteOffset(_currentTarget.gameObject);
		float tx = _currentTarget.gameObject.transform.position.x + targetOffset.x;
		float ty = _currentTarget.gameObject.transform.position.y + targetOffset.y;
		float tAngle = Mathf.Atan2((ty - y), (tx - x));
		float tDegree = Mathf.Rad2Deg * tAngle;
		
		float distance = Mathf.Sqrt(Mathf.Pow((ty - y), 2) + Mathf.Pow((tx - x), 2));
		
		Color color = Color.red;
		
		if (distance > _aiRange || !TargetFunctions.isValidAngle(gameObject, tDegree, 180.0f)) {
			resetOutRange();
			color = Color.blue;
		}
		
		// Debug detection circle
		DebugExtension.DebugCircle(new Vector3(x, y, 0), Vector3.forward, color, distance, 0.16f, true);
	}
	
	// Reset variables when target exits range - to be implemented in subclass
	protected virtual void resetOutRange() { }

	// Reverse Float to keep b/w floor and ceiling
	private void reverseFloat() {
		if (_flightSpeed == 0.0f) { _flightSpeed = DefaultFlight; }

		_flightSpeed *= -1;
		_control2D.setVelocityY(_flightSpeed);
	}

	// Check for collision with box ceiling
	private void CCCeilingCheck(GameObject wall) {
		if (IsFlying && _flightSpeed > 0.0f) { reverseFloat(); }
	}
	
	// Check for collision with box floor
	private void CCFloorCheck(GameObject wall) {
		if (IsFlying && _flightSpeed < 0.0f) { reverseFloat(); }
	}

	// Trigger AI to stop walking and start firing
	public void StopAndFire() {
		_isFiring = true;
		_control2D.setVelocityX(0.0f);
		playAnimation("Idle");
	}

	// Trigger AI to resume walking after firing
	public void ResumeAfterFire() {
		_isFiring = false;
		_control2D.setVelocityX(_walkSpeed);

		if (_animatorRig) {
			if (_walkSpeed != 0.0f) { playAnimation("Walk"); }
			else { playAnimation("Idle"); }
		}

		flipSprite();
	}

	// Triggers enemy death
	protected void EntityOnDeath(Bullet bullet) {
		playAnimation("Death");
		LeanTween.cancel(gameObject);
		_control2D.setVelocityX(0.0f);
		_control2D.setVelocityY(0.0f);
		_walkSpeed = 0.0f;
		_prevWalkSpeed = 0.0f;
		DefaultWalk = 0.0f;
		DefaultFlight = 0.0f;
		IsFlying = false;
		enabled = false;
		
		FeedbackService.Manager.ImpactLight();
	}

	// Play enemy hit animation
	protected virtual void EntityOnHealthDamage(Bullet bullet) {
		playAnimation("Hit");
	}

	
	public void SetCurrentTarget(GameObject go) {
		_currentTarget = go;
	}

	// Play target animation
	protected void playAnimation(string anim) {
		bool skip = anim != "Death";
		skip = skip && (gameObject.GetComponent<Entity>() && gameObject.GetComponent<Entity>().IsDead());
		
		if (skip) { return; }

		if (_animatorRig && anim != "Hit") {
			bool canPlay = !_animatorRig.IsCurrentStateName("Jump") && !_animatorRig.IsCurrentStateName("Death");
			canPlay = canPlay || anim == "Death";
			
			if (canPlay) {
				_animatorRig.Play(anim);
			}
		}
	}
	
	// Flips sprite on x-axis
	protected void flipSprite() {
		if (gameObject.GetComponent<SpriteRenderer>() && _walkSpeed != 0.0f) {	
			gameObject.GetComponent<SpriteRenderer>().flipX = (_walkSpeed < 0.0f);
		}
	}

	// Set walk distance after knockback
	public void AfterKnockback() {
		if (!_isFiring && gameObject.GetComponent<Entity>() && !gameObject.GetComponent<Entity>().IsDead()) {
			_control2D.setVelocityX(_walkSpeed);
		} else {
			_control2D.setVelocityX(0.0f);
			_control2D.setVelocityY(0.0f);
		}
	}
}
