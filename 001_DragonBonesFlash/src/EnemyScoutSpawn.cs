/*
 * Pre-builds hidden summons for a scout enemy and releases them when Summon is called. initSummons
 * instantiates Summoned random picks from Enemies, inactive under GameStage. Summon hands spawning
 * to the room's RoomBehaviour when Enemies is empty and a room is found; otherwise it runs
 * summonList, which starts one summonOne per summon 0.33 s apart. Each summonOne plays a teleport
 * effect at a jittered spot, records it in _pos, and 0.6 s later activates the matching pre-built
 * summon there. OnDestroy removes summons that were never activated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyScoutSpawn : MonoBehaviour {

	public int Summoned = 1;
	
	public List<string> Enemies = new List<string>();
	
	private List<GameObject> _summons = new List<GameObject>();
	
	private List<Vector3> _pos = new List<Vector3>();
	
	private Object _spawnParticle;
	
	private GameObject _target;
	
	private int _index;
	
	private bool _didSpawn;

	void Awake(){
		_spawnParticle = AssetManager.Instance.Load ("Particles/teleport/teleport_anim");
		_didSpawn = false;
	}
	
	void Start(){
		
		// Summons are pre-built only once the game has started or when this entity is not a
		// preloader; otherwise _summons stays empty.
		if( GameManager.Instance.GameStarted || !gameObject.GetComponent<Entity>().IsPreloader ) {
			initSummons();
		} else {
			return;
		}
	}
	
	void Update(){

	}
	
	void OnDestroy () {
		
		foreach( GameObject enemy in _summons ) {
			// Only inactive summons are destroyed; released ones stay in the level after the scout
			// is gone.
			if( !enemy.activeSelf ) {
				Destroy( enemy );
			}
		}
	}
	
	public void Summon( GameObject target, Collider2D room = null ) {
		_didSpawn = true;
		_target = target;
		
		// The room is found on the Rooms layer at the scout's position; an explicit room argument
		// overrides it.
		Collider2D currentRoom = Physics2D.OverlapPoint( gameObject.transform.position, 1 << LayerMask.NameToLayer("Rooms") );
		
		if( room != null ) {
			currentRoom = room;
		}
		
		if( currentRoom != null && Enemies.Count == 0 ) {
			
			currentRoom.GetComponent<RoomBehaviour>().Player = _target;
			currentRoom.GetComponent<RoomBehaviour>().RemoveScouts();
			
			for( int i = 0; i < Summoned; i++ ) {
				
				// The room path spawns Summoned enemies through RoomBehaviour instead of using the
				// pre-built list.
				currentRoom.GetComponent<RoomBehaviour>().SpawnEnemy();
				
			}
			
		} else {
			
			StartCoroutine( summonList() );
			
		}

	}
	
	private void initSummons () {
		
		if( Enemies.Count > 0 ) {
			
			for( int i =0; i < Summoned; i++ ) {
				
				// Random.Range with int bounds excludes the maximum, so each pick is an index from
				// 0 to Enemies.Count - 1.
				GameObject summon = ( GameObject ) Instantiate( AssetManager.Instance.Load ( Enemies[ Random.Range(0, Enemies.Count) ]) );
				summon.GetComponent<Entity>().timeOut = -1;
				summon.transform.SetParent( GameObject.Find("GameStage").transform );
				summon.SetActive( false );
				_summons.Add( summon );
			}
			
			
			
		}
		
		
	}
	
	IEnumerator summonList () {
		
		_index = 0;
		
		
		yield return new WaitForSeconds( 0.33f );
		
		while ( !this.enabled ) {
			yield return new WaitForSeconds( 0.1f );
		}
		
		// summonOne reads _pos[index], which relies on positions being appended in index order;
		// the 0.33 s stagger between starts provides that.
		for (int i = 0; i < Summoned; i++ ) {
			StartCoroutine( summonOne( _index ) );
			_index ++;
			yield return new WaitForSeconds(0.33f );
		}
	}
	
	IEnumerator summonOne ( int index ) {
		yield return new WaitForEndOfFrame();
		
		// Random x in [-1, 1] and a fixed 0.35 up, e.g. (0.4, 0.35, 0) relative to the scout.
		Vector3 offset = Vector3.zero;
		offset.x += Random.Range( -1f, 1f );
		offset.y += 0.35f;
		
		while( !this.enabled ) {
			yield return new WaitForSeconds( 0.1f );
		}
		
		// Rechecked after each wait because the scout may have been destroyed meanwhile.
		if( this != null && this.gameObject != null ) {
			
			GameObject spawnPoof = ( GameObject ) Instantiate( _spawnParticle, offset + gameObject.transform.position, new Quaternion() );
			_pos.Add( offset + gameObject.transform.position );
			spawnPoof.transform.SetParent( GameObject.Find("GameStage").transform );
			spawnPoof = null;
			
		}
		
		yield return new WaitForSeconds ( 0.6f );
		
		while( !this.enabled ) {
			yield return new WaitForSeconds( 0.1f );
		}
		
		if( this != null && this.gameObject != null ) {
			GameObject summon = _summons[ index ];
			summon.SetActive( true );
			summon.transform.position = _pos[index];
			
			EnemyAIBase enemyAI = summon.GetComponent<EnemyAIBase> ();
			
			if( enemyAI != null ) {
				
				enemyAI.SetCurrentTarget( _target );
				
			}
			
			//scout push-back
			Collider2D[] hitTargets = Physics2D.OverlapCircleAll( summon.transform.position, 2f, 1 << LayerMask.NameToLayer("Players") );
			
			foreach( Collider2D target in hitTargets ) {
				float angleBetween = GOMacros.getAngleTo( summon,target.gameObject);
				// d is the sign of the angle's cosine, so each nearby player gets an x push of ±4,
				// 6 upward and 0.5 knockback.
				float d = Mathf.Sign( Mathf.Cos( Mathf.Deg2Rad * angleBetween ) );
				
				target.gameObject.GetComponent<CollisionControl2D>().setVelocityX( d * 4f );
				target.gameObject.GetComponent<CollisionControl2D>().setVelocityY( 6f );
				target.gameObject.GetComponent<CharControl>().AddKnockback( 0.5f );
			}
		}

	}
	
}
