/*
 * Spawns waves of enemies near this object. Whenever every previous spawn has been destroyed and
 * SubWaves remain, it fills CurrentSpawns up to Total; each enemy is preceded by a teleport effect
 * 0.9 s earlier at the same spot. Paths come from Pool uniformly or, with InheritSpawns, from the
 * game's weighted EnemyList. Each wait pauses while the component is disabled, and Interval sets
 * the delay between checks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemySpawner : MonoBehaviour {

	
	public float Interval = 1f;
	
	public int Total;
	
	public List<string> Pool = new List<string>();
	
	public List<GameObject> CurrentSpawns = new List<GameObject>();
	
	public int SubWaves = 1;
	
	public bool InheritSpawns = false;

	void Start () {
		
		StartCoroutine( spawnLoop() );
		
	}
	
	void Update () {
		
		
		
	}
	
	IEnumerator spawnLoop () {
		
		while ( gameObject != null ) {
			
			yield return new WaitForEndOfFrame();
			
			while( !this.enabled ) {
				yield return new WaitForEndOfFrame();
			}
			
			// Subtract a spawn from the list if its been Destroyed()
			for( int i = 0; i < CurrentSpawns.Count; i ++ ) {
				
				if( CurrentSpawns[i] == null ) {
					
					CurrentSpawns.RemoveAt(i);
					CurrentSpawns.TrimExcess();
					i--;
					
				} 
				
			}
			
			if( CurrentSpawns.Count == 0 && SubWaves > 0 ) {
				
				while( !this.enabled ) {
					yield return new WaitForEndOfFrame();
				}
				
				// The random 0.16–2 s pause before a wave is skipped once HadFinalBoss is set.
				if( !GameManager.Instance.HadFinalBoss ) {
					yield return new WaitForSeconds( Random.Range( 0.16f, 2.0f ) );
				}
				
				// The list was empty on entry, so Total is the number spawned this wave; with
				// Total 0 nothing spawns but a SubWave is still used up.
				while( CurrentSpawns.Count < Total ) {
					
					yield return new WaitForEndOfFrame();
					
					while( !this.enabled ) {
						yield return new WaitForEndOfFrame();
					}
						
					Vector3 offset = gameObject.transform.position + new Vector3( Random.Range( -1f, 1f ), Random.Range(1f, 2f), 0 );
					GameObject spawnPoof = ( GameObject ) Instantiate( AssetManager.Instance.Load ( "Particles/teleport/teleport_anim" ), offset, new Quaternion() );
					spawnPoof.transform.SetParent( GameObject.Find("Enemies").transform );
					
					string path = "";
					
					if( InheritSpawns ) {
						
						string chosen = "";
						float weight = Random.Range( 0f, 1f );
						float current = 0f;
						
						// Cumulative weighted pick: with chances 0.5, 0.3, 0.2 and weight 0.6, the
						// sum reaches 0.8 > 0.6 at the second entry, choosing it. If the chances
						// never exceed weight, the last entry is kept.
						foreach( RoomManager.EnemySpawn spawn in GameManager.Instance.EnemyList ) {
							current += spawn.chance;
							chosen = spawn.path;
							
							if( weight < current ) {
								Debug.Log( "Spawn: " + chosen );
								break;
							} else continue;
						}
						
						path = chosen;
						chosen = null;
						
						
					} else {
					
						path = Pool[ Random.Range( 0, Pool.Count ) ];
					
					}
					
					float maxPoof = 0.9f;
					
					yield return new WaitForSeconds( maxPoof );
					
					yield return new WaitForEndOfFrame();
					
					while( !this.enabled ) {
						yield return new WaitForEndOfFrame();
					}
					
					// Created at the same offset as its effect, after the effect's 0.9 s.
					GameObject enemy = ( GameObject ) Instantiate( AssetManager.Instance.Load( path ), offset, new Quaternion() );
					CurrentSpawns.Add( enemy );
					enemy.transform.SetParent( GameObject.Find("Enemies").transform );
					
					offset = new Vector3();
					spawnPoof = null;
					path = null;
					enemy = null;
					
				}
				
				SubWaves --;
				
			}
			
			while( !this.enabled ) {
				yield return new WaitForEndOfFrame();
			}
			
			yield return new WaitForSeconds( Interval );
			
		}
		
	}
	
}
