/*
 * Drives a ground enemy that patrols horizontally and reacts to the base class's range checks. Out
 * of range it walks; in range it stops and idles; edges, walls, or damage from the other side turn
 * it around. _resetTime is the shared cooldown: Update counts it down to zero and each direction
 * change sets it, so turn requests during it are dropped. Start wires the edge, wall and damage
 * events that feed reverseWalk.
 */
using UnityEngine;

public class EnemyAIWalk : EnemyAIBase {
	
	private float _resetTime;
	
	private bool _hasTarget;
	
	private GameObject _lastTarget;

	void Awake(){
		base.Awake ();
	}

	void Start () {
		base.Start ();

		_control2D.setUseGravity( true );
		
		_walkSpeed = DefaultWalk;
		_control2D.setVelocityX( _walkSpeed );

		if (gameObject.GetComponent<Entity>()) {
			gameObject.GetComponent<Entity> ().EntityOnHealthDamage += new Entity.EntityDamageEvent (EntityOnHealthDamage);
			gameObject.GetComponent<Entity> ().EntityOnShieldDamage += new Entity.EntityDamageEvent (EntityOnShieldDamage);
		}
		
		_control2D.CCLeftEdgeCheck += CCLeftEdgeCheck;
		_control2D.CCRightEdgeCheck += CCRightEdgeCheck;
		
		_control2D.CCLeftWallCheck += CCLeftWallCheck;
		_control2D.CCRightWallCheck += CCRightWallCheck;
	}
	
	
	void Update () {
		
		// Clamped at zero so the == 0 checks in resetInRange, resetOutRange and the edge handlers
		// become true once the cooldown has elapsed.
		_resetTime = Mathf.Max(0, _resetTime - Time.deltaTime);
		
		// When IsFlying, movement is bounded to 15 units either side of _startPosition.x. The
		// speed-sign check reverses only while heading outward, e.g. at start.x - 16 already
		// moving right nothing happens.
		if( IsFlying ) {
			
			if (gameObject.transform.position.x <= _startPosition.x - 15f && _walkSpeed < 0) {
				
				reverseWalk ();
				
			}
			if (gameObject.transform.position.x >= _startPosition.x + 15f && _walkSpeed > 0) {
				
				reverseWalk ();
				
			}
			
			
		}
	}
	
	protected override void resetInRange() {
		// Requires nonzero speed, so an already stopped enemy does not redo this on each check,
		// and the short 0.1 s cooldown lets it react again quickly.
		if (_resetTime == 0.0f && _walkSpeed != 0f && !_isFiring) {
			
			_resetTime = 0.1f;
		
			GOMacros.drawRayTo (gameObject, _currentTarget, Color.blue);
			
			_walkSpeed = 0.0f;
			_control2D.setVelocityX( _walkSpeed );
			playAnimation( "Idle" );
			flipSprite();
			
			_hasTarget = true;
			// _lastTarget survives resetOutRange clearing _currentTarget and is what the damage
			// handlers measure against.
			_lastTarget = _currentTarget;
			
		}

	}
	protected override void resetOutRange() {
		if (_resetTime == 0.0f && !_isFiring) {
			_resetTime = 1.0f;
			
			GOMacros.drawRayTo (gameObject, _currentTarget, Color.red);

			
			// Speed is -|DefaultWalk| times the sign of the angle's cosine, e.g. 0° gives cos 1
			// and a negative speed, 180° gives a positive one.
			_walkSpeed = Mathf.Abs( DefaultWalk ) * -1f * Mathf.Sign( Mathf.Cos( GOMacros.getAngleTo( gameObject, _currentTarget ) * Mathf.Deg2Rad ) );
			_control2D.setVelocityX( _walkSpeed );
			flipSprite();
			playAnimation( "Walk" );
			
			_currentTarget = null;
			
		}
	}
	
	private void reverseWalk () {
		
		if (_isFiring || _resetTime > 0.0f) {
			
		} else {
			
			_resetTime = 0.5f;
			
			// A stopped enemy restarts at DefaultWalk before the negation, so after a stop it
			// moves at -DefaultWalk.
			if (_walkSpeed == 0f) {
				
				_walkSpeed = DefaultWalk;
				
			}
			
			_walkSpeed = _walkSpeed * -1f;
			_control2D.setVelocityX( _walkSpeed );
			
			flipSprite();
			
			playAnimation( "Walk" );
			
		}
	}
	
	private void CCRightEdgeCheck( GameObject wall ){
		if( _walkSpeed > 0f && _resetTime == 0.0f ) {
			reverseWalk();
		}
	}
	
	private void CCLeftEdgeCheck( GameObject wall ){
		if( _walkSpeed < 0f && _resetTime == 0.0f ) {
			reverseWalk();
		}
	}
	
	/// <summary>
	/// Unlike the edge handlers this does not test _resetTime itself; reverseWalk still ignores the
	/// call during the cooldown.
	/// </summary>
	private void CCRightWallCheck( GameObject wall ){
		if( _walkSpeed > 0f ) {
			reverseWalk();
		}
	}
	
	private void CCLeftWallCheck( GameObject wall ){
		if( _walkSpeed < 0f ) {
			reverseWalk();
		}
	}
	
	protected void EntityOnHealthDamage( Bullet bullet ){
		playAnimation( "Hit" );
		
		// Mathf.Sign returns 1 for zero, so a stopped enemy counts as moving positive; a mismatch
		// with the cosine sign toward _lastTarget turns it round.
		float to = Mathf.Sign( _walkSpeed );
		float from = Mathf.Sign( Mathf.Cos( GOMacros.getAngleTo( gameObject, _lastTarget ) * Mathf.Deg2Rad ) );
		
		if( to != from ) {
			reverseWalk();
		}
	}
	
	protected void EntityOnShieldDamage( Bullet bullet ){
		
		float to = Mathf.Sign( _walkSpeed );
		float from = Mathf.Sign( Mathf.Cos( GOMacros.getAngleTo( gameObject, _lastTarget ) * Mathf.Deg2Rad ) );
		
		if( to != from ) {
			reverseWalk();
		}
	}

}
