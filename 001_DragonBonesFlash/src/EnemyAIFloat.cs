using UnityEngine;

// DESC: Class that controls enemy behaviour when the player is outside range
public class EnemyAIFloat : EnemyAIBase {
	
	// Call AIBase Initialialize
	private void Awake() { 
		base.Awake();
	}

	// Use this for initialization
	private void Start () {
		base.Start();

		DefaultWalk = 3.0f;

		_walkSpeed = DefaultWalk;
		_control2D.setVelocityY(_walkSpeed);
		
		_control2D.CCFloorCheck += CCFloorCheck;
		_control2D.CCCeilingCheck += CCCeilingCheck;
	}

	// Chase target
	protected override void resetInRange() {
		DefaultWalk = _walkSpeed;
		_walkSpeed = 0.0f;
		_control2D.setVelocityY(_walkSpeed);
	}

	// Chase outside AI range
	protected override void resetOutRange() {
		_walkSpeed = DefaultWalk * -1.0f;
		_control2D.setVelocityY(_walkSpeed);
	}

	// Reverse Float to keep b/w floor and ceiling
	private void reverseFloat() {
		if (_walkSpeed == 0.0f) { _walkSpeed = DefaultWalk; }
		
		_walkSpeed *= -1;
		_control2D.setVelocityY(_walkSpeed);
	}

	// Check for collision with box ceiling
	private void CCCeilingCheck(GameObject wall) {
		if (_walkSpeed > 0.0f) reverseFloat();
	}

	// Check for collision with box floor
	private void CCFloorCheck(GameObject wall) {
		if (_walkSpeed < 0.0f) reverseFloat();
	}
}
