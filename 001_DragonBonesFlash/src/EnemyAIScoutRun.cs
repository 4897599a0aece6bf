using UnityEngine;

// DESC: Class that controls enemy behaviour when the player is outside range
public class EnemyAIScoutRun : EnemyAIBase {

	private float _resetTime;
	private bool _hasTarget;
	private GameObject _lastTarget;

	private bool _didActivate;
	private bool _didSpawn;
	private float _countdown;
	private int _prevCount;

	private TextMesh _text;

	// Call AIBase Initialialize
	private void Awake() {
		base.Awake();

		_aiRange = 8.0f;
		DefaultWalk = 5.0f;
		
		_didActivate = false;
		_didSpawn = false;
		_countdown = 5.0f;
	}
	
	// Use this for initialization
	private void Start () {
		base.Start();
		
		_control2D.setUseGravity(true);
		_walkSpeed = DefaultWalk;
		_control2D.setVelocityX(_walkSpeed);

		_text = gameObject.transform.Find("Warning").GetComponent<TextMesh>();

		gameObject.GetComponent<Entity>().health += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3f) * 2);
		gameObject.GetComponent<Entity>().shield += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3f) * 2);
		gameObject.GetComponent<Entity>().ResetEntity();

		_prevCount = (int)_countdown;

		// Bind enemy death to events
		if (gameObject.GetComponent<Entity>()) {
			gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
			gameObject.GetComponent<Entity>().EntityOnShieldDamage += EntityOnShieldDamage;
			gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath;
		}
		
		_control2D.CCLeftEdgeCheck += CCLeftEdgeCheck;
		_control2D.CCRightEdgeCheck += CCRightEdgeCheck;
		_control2D.CCLeftWallCheck += CCLeftWallCheck;
		_control2D.CCRightWallCheck += CCRightWallCheck;
	}
	
	// Called every frame
	private void Update() {
		_resetTime = Mathf.Max(0.0f, _resetTime - Time.deltaTime);
		
		if (_didActivate && !_didSpawn) {
			_countdown = Mathf.Max(0.0f, _countdown - Time.deltaTime);

			_text.text = ((int)_countdown) + "";

			if (_countdown == 0.0f) {
				_text.gameObject.SetActive(false);
				_text.text = "";
				spawnNewEnemies();
			}

			// Text jumping
			if ((int)_countdown < _prevCount) {
				LeanTween.scale(_text.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 0.25f).
						setOnComplete(() => { LeanTween.scale(_text.gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.25f); });
			}

			_prevCount = (int)_countdown;
		}

		if (IsFlying) {
			if (gameObject.transform.position.x <= _startPosition.x - 15.0f && _walkSpeed < 0.0f) { reverseWalk(); }
			if (gameObject.transform.position.x >= _startPosition.x + 15.0f && _walkSpeed > 0.0f) { reverseWalk(); }
		}
	}
	
	// Reset variables when target enters range - to be implemented in subclass
	protected override void resetInRange() {
		if (_resetTime == 0.0f && _walkSpeed != 0) { 
			_resetTime = 0.1f;
			GOMacros.drawRayTo(gameObject, _currentTarget, Color.blue);
			_walkSpeed = 0.0f;
			_control2D.setVelocityX(_walkSpeed);
			playAnimation("Idle");
			_hasTarget = true;
			_lastTarget = _currentTarget;
			_didActivate = true;
		}
	}
	
	// Reset variables when target exits range - to be implemented in subclass
	protected override void resetOutRange() {
		if (_resetTime == 0.0f) {
			_resetTime = 0.1f;
			GOMacros.drawRayTo(gameObject, _currentTarget, Color.red);
			_walkSpeed = Mathf.Abs(DefaultWalk) * -1 * Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _currentTarget) * Mathf.Deg2Rad));
			_control2D.setVelocityX(_walkSpeed);
			
			if (_control2D.GetVelocity().y < 1.0f && !IsFlying && _control2D.FrameCollisions.below) {
				_control2D.setVelocityY(15.0f);
			}
			
			flipSprite();
			playAnimation("Jump");
			
			_currentTarget = null;
			_didActivate = true;
		}
	}
	
	// Reverses walk direction
	private void reverseWalk() {
		if (_resetTime > 0.0f) { return; }
		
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
		
		if (sX1 == sX2) { reverseWalk(); }
	}
	
	// Play AI damage animation
	protected void EntityOnHealthDamage(Bullet bullet) {
		playAnimation("Hit");
		
		_didActivate = true;

		float sX1 = Mathf.Sign(_walkSpeed);
		float sX2 = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		
		if (sX1 == sX2) { reverseWalk(); }
	}
	
	// Play shield damage animation
	protected void EntityOnShieldDamage(Bullet bullet) {
		_didActivate = true;
		
		float sX1 = Mathf.Sign(_walkSpeed);
		float sX2 = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		
		if (sX1 == sX2) { reverseWalk(); }
	}

	// Spawn new enemies
	private void spawnNewEnemies() {
		_didSpawn = true;

		gameObject.GetComponent<EnemyScoutSpawn>().Summon(_currentTarget != null ? _currentTarget : _lastTarget, null);
	}

	// Destroy additional gameobjects
	public void EntityOnDeath(Bullet bullet) {
		GameObject.Destroy(_text.gameObject);
	}
}
