/*
 * Starts a new enemy wave whenever every spawner is empty, and plays a short "WAVE n" banner
 * between waves. Start launches checkWaves, which checks the spawners about once a second. When
 * all are clear, it waits for nextWave to finish before checking again. nextWave advances the
 * survival wave count, gives each spawner two sub-waves, and scales the "Clear" banner in and back
 * out. Both coroutines pause while this component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Rewired;

public class EnemyWaveManager : MonoBehaviour {

	public EnemySpawner[] Spawners;
	
	// Use this for initialization
	void Start () {
		StartCoroutine(checkWaves());
	}
	
	// Update is called once per frame
	void Update () {
		
	}



	IEnumerator checkWaves(){

		while(gameObject!=null){
			bool allCleared=true;
			foreach(EnemySpawner spawn in Spawners){
				// A spawner counts as busy while it has live spawns or sub-waves still queued.
				if(spawn.CurrentSpawns.Count!=0 || spawn.SubWaves!=0){
					allCleared=false;
				}
			}
			
			while(!enabled){
				yield return new WaitForEndOfFrame();
			}
			
			// allCleared was taken before this wait, so it describes the spawners as they were a
			// second ago.
			yield return new WaitForSeconds(1);
			
			if(allCleared){

				yield return StartCoroutine(nextWave());
			}
		}


	}


	IEnumerator nextWave(){
		GameManager.Instance.AdvanceSurvivalWaves();
		foreach(EnemySpawner spawn in Spawners){
			spawn.SubWaves=2;
		}

		if(GameObject.Find("CanvasTransition").transform.Find("Clear")){
			GameObject clear = GameObject.Find("CanvasTransition").transform.Find("Clear").gameObject;
			
			Text waveText = clear.transform.Find("Image/Text/Text").GetComponent<Text>();
			foreach(LocalizableText t in waveText.GetComponents<LocalizableText>()){
				t.enabled=false;
			}
			
			// CurrentLevel is read after AdvanceSurvivalWaves, so the banner shows the new wave
			// number.
			waveText.text = "WAVE "+GameManager.Instance.CurrentLevel;
			
			// The banner starts flat on Y so the 0.2 s tween can grow it to full height.
			GOMacros.SetScale(clear, 1,0,1);
			clear.SetActive(true);
			LeanTween.scaleY(clear,1,0.2f);
		}
		
		while(!enabled){
			yield return new WaitForEndOfFrame();
		}
		
		// The banner stays up for 0.8 s plus the 0.2 s scale-out, about one second in all.
		yield return new WaitForSeconds(0.8f);
		
		if(GameObject.Find("CanvasTransition").transform.Find("Clear")){
			GameObject clear = GameObject.Find("CanvasTransition").transform.Find("Clear").gameObject;
			LeanTween.scaleY(clear,0,0.2f);
			yield return new WaitForSeconds(0.2f);
			
			clear.SetActive(false);
		}
	}
}
