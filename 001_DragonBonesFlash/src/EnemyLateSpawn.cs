/*
 * Keeps an enemy hidden and inert until a player comes within Radius, then plays a teleport effect
 * and activates it once. searchLoop hides the entity after the first frame and polls every 0.25 s.
 * searchPlayer turns player presence into enter and exit transitions, and doEnter or doExit start
 * spawn, which sets the enemy's target and enables it. OnEnter chooses whether the first entry or
 * the first exit is the trigger.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyLateSpawn : MonoBehaviour {

	public float Radius = 4f;
	
	public bool OnEnter = true;
	
	private bool _didEnter;
	
	private bool _didExit;
	
	private bool _hasPlayer;
	
	private bool _willUpdate;
	
	private float _currentTime;
	
	private float _prevZoom;
	
	private float _targetZoom;
	
	private GameObject _player;
	
	private Object _spawnParticle;
	
	private AnimatorBase _animatorRig;

	void Awake(){
		_spawnParticle = AssetManager.Instance.Load ("Particles/teleport/teleport_anim");
		_animatorRig = gameObject.GetComponent<AnimatorBase> ();
	}

	void Start () {
		_didEnter = false;
		_didExit= false;
		_hasPlayer = false;
		
		StartCoroutine( searchLoop() );
	}
	
	/// <summary>
	/// Toggles the animator and each optional combat or collision component together, then pushes
	/// any player within 2 units sideways at ±4 (sign of the angle's cosine) and up at 6 with 0.5
	/// knockback. The push also runs when hiding.
	/// </summary>
	private void enableEntity( bool enable ) {
		_animatorRig.Resume( enable );
		
		if( gameObject.GetComponent<ShootBase>() != null ) gameObject.GetComponent<ShootBase>().enabled = enable;
		if( gameObject.GetComponent<CollisionControl2D>() != null ) gameObject.GetComponent<CollisionControl2D>().enabled = enable;
		if( gameObject.GetComponent<Entity>() != null ) gameObject.GetComponent<Entity>().enabled = enable;
		if( gameObject.GetComponent<BoxCollider2D>() != null ) gameObject.GetComponent<BoxCollider2D>().enabled = enable;
		if( gameObject.GetComponent<EnemyAIBase>() != null ) {
			gameObject.GetComponent<EnemyAIBase>().enabled = enable;
			gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
		}
		
		Collider2D[] hitTargets = Physics2D.OverlapCircleAll( gameObject.transform.position, 2f, 1 << LayerMask.NameToLayer("Players") );
		
		foreach( Collider2D target in hitTargets ) {
			float angleBetween = GOMacros.getAngleTo( gameObject,target.gameObject);
			float d = Mathf.Sign( Mathf.Cos( Mathf.Deg2Rad * angleBetween ) );
			
			target.gameObject.GetComponent<CollisionControl2D>().setVelocityX( d * 4f );
			target.gameObject.GetComponent<CollisionControl2D>().setVelocityY( 6f );
			target.gameObject.GetComponent<CharControl>().AddKnockback( 0.5f );
		}
		
		
		GOMacros.SetVisible (gameObject, enable);
	}
	
	IEnumerator searchLoop () {
		
		// Hiding is deferred to the end of the first frame, after that frame's Start and Update
		// calls have run.
		yield return new WaitForEndOfFrame();
		
		enableEntity( false );
		
		while (gameObject != null) {
			
			searchPlayer();
			
			yield return new WaitForSeconds( 0.25f );
		}
		
	}
	
	private void searchPlayer () {
		
		Collider2D[] hitTargets = Physics2D.OverlapCircleAll( gameObject.transform.position, Radius, 1 << LayerMask.NameToLayer("Players") );
		
		// Edge-triggered by _hasPlayer: only a change between no player and some player calls
		// doEnter or doExit. _player is assigned after doEnter returns, which still works because
		// spawn yields to end of frame before reading it.
		if( !_hasPlayer && hitTargets.Length > 0 ) {
			
			doEnter();
			_hasPlayer = true;
			
			_player = hitTargets[0].gameObject;
			

		} else if( _hasPlayer && hitTargets.Length == 0 ) {
			
			doExit();
			_hasPlayer = false;
			
		}
		
	}
	
	private void doEnter () {
		
		// _didEnter and _didExit make each trigger one-shot, and OnEnter picks which of the two
		// may spawn.
		if( !_didEnter && OnEnter ) {
			
			StartCoroutine ( spawn() );
			
		}
		
		
		_didEnter = true;
		
	}
	
	private void doExit () {
		
		if( !_didExit && !OnEnter ) {
			
			StartCoroutine( spawn() );
			
		}
		
		_didExit = true;
		
		
		
	}
	
	IEnumerator spawn () {
		
		yield return new WaitForEndOfFrame();
		
		GameObject spawnPoof = ( GameObject ) Instantiate( _spawnParticle, gameObject.transform.position, new Quaternion() );
		spawnPoof.transform.SetParent( GameObject.Find("GameStage").transform );
		
		EnemyAIBase enemyAI = gameObject.GetComponent<EnemyAIBase> ();
		
		if( enemyAI != null ) {
			
			enemyAI.SetCurrentTarget( _player );
			
		}

		yield return new WaitForSeconds ( 0.7f );
		
		// Activation waits while this component is disabled and resumes only once it is enabled
		// again.
		while( !this.enabled ) {
			yield return new WaitForSeconds( 0.35f );
		}
		
		enableEntity( true );
		
	}
	
}
