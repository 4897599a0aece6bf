/*
 * Prepares a level before play: Start takes the preloadable objects from GameManager, clears the
 * DragonBones armature cache and runs loadRoutine as a coroutine. The first pass parks each
 * object, activates it, lets its PreloadInterface load assets, disables its entity, physics and
 * shooting components and mutes its audio so nothing acts while preloading. The second pass speeds
 * up each Animator and steps it through a fixed list of states, then deactivates and destroys the
 * object while filling the loading bar. Finally it calls StartGame on the PreloaderFinished
 * component of the main camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SpriteAssets;
using UIWidgets;

// Preloading objects

public class PreloadManager : MonoBehaviour
{
	public List<GameObject> PreloadObjects; //The objects we use to preload

	// Use this for initialization
	void Awake () 
	{
		
	}

	void Start()
	{
        PreloadObjects = GameManager.Instance.ListAllPreloadables();

        DragonBonesFactory.Instance.ClearArmatureCache(); // This will ensure that armatures will be cached according to what is necessary for the level

		StartCoroutine(loadRoutine());
	}

	private IEnumerator loadRoutine()
	{
		Trace.Log("PRELOAD START ");
		
		// Kept false while preloading, so code that checks GameStarted, such as pickups, stays
		// inactive.
		GameManager.Instance.GameStarted = false;
		List<string> spriteList = new List<string>();
		//Syncronize ALL sprites in the PreloadObjects and push them as preloaded
		foreach (GameObject obj in PreloadObjects)
		{
			if (obj == null) continue;
			obj.transform.position = new Vector3(0, -5);
			obj.SetActive(true);

			PreloadInterface preloader = obj.GetComponent<PreloadInterface>();
			if (preloader != null)
			{
				Trace.Log("Preload " + preloader.name);
				preloader.LoadAssetsFromBehaviours();
			}
		

			Entity isEntity = obj.GetComponent<Entity>();
			if (isEntity != null)
			{
				isEntity.IsPreloader = true;
				isEntity.enabled = false;
			}
			
			CollisionControl2D isCollider =obj.GetComponent<CollisionControl2D>();
			if (isCollider != null)
			{
				isCollider.setUseGravity(false);
				isCollider.setVelocityX(0);
				isCollider.setVelocityY(0);
				isCollider.enabled = false;
			}

			ShootBase isShoot = obj.GetComponent<ShootBase>();
			if (isShoot != null)
			{
				
				isShoot.enabled = false;
			}

			var sources = obj.GetComponentsInChildren<AudioSource>();
			foreach (var audio in sources)
			{
				audio.mute = true;
			}

			
			if (preloader != null)
			{
				foreach (string sprite in preloader.PreloadSprites)
				{
					spriteList.Add(sprite);
				}
			}
		}

		var bar = GameObject.Find("CanvasTransition").transform.Find("LoadingFade").Find("Bar").gameObject;
		var text = GameObject.Find("CanvasTransition").transform.Find("LoadingFade").Find("Text").gameObject;
		// The bar's x scale is preloaded objects over the total; after 3 of 12 it is 0.25.
		GOMacros.SetScale(bar, 0, 1, 1);

		// Use animations to preload Draconians
		int preloadNum = 0;
		foreach (GameObject obj in PreloadObjects)
		{
			if (obj == null) continue;
			
			var animators = obj.GetComponentsInChildren<Animator>();

            foreach (var anim in animators)
            {
                // Each Animator takes six 0.02s waits, about 0.12s in all, and Death, the last
                // state, starts without a wait.
                anim.speed = 20;
                anim.Play("Walk");
                yield return new WaitForSeconds(0.02f);
                anim.Play("Wall");
                yield return new WaitForSeconds(0.02f);
                anim.Play("Grab");
                yield return new WaitForSeconds(0.02f);
                anim.Play("Shoot");
                yield return new WaitForSeconds(0.02f);
                anim.Play("Hit");
                yield return new WaitForSeconds(0.02f);
                anim.Play("Jump");
                yield return new WaitForSeconds(0.02f);
                anim.Play("Death");
            }

            obj.SetActive(false);
			Destroy(obj, 0.16f);
			// Update UI
			preloadNum++;
			// Null entries count in the total but never advance preloadNum, so the bar can stop
			// short until it is set to 1 below.
			GOMacros.SetScale(bar, (float)preloadNum/(float)PreloadObjects.Count, 1, 1);
		}


		GOMacros.SetScale(bar, 1, 1, 1);
		// Matches the 0.16s delayed Destroy, so the preload objects are gone before StartGame
		// runs.
		yield return new WaitForSeconds(0.16f);
		Trace.Log("PRELOAD END");
        // Target the GameStarter for a callback
        GameObject.Find("Main Camera").GetComponent<PreloaderFinished>().StartGame();
		
	}
}
