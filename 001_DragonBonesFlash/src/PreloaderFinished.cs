/*
 * Hands a level over from preloading to play: StartGame looks up the pause handler on CanvasUI,
 * marks the game as not yet started there, tells GameManager the scene has started and runs the
 * transition coroutine. The coroutine waits a second, pauses game time, plays the loading
 * transition, then either opens the achievements popup or unpauses. It starts replay recording
 * when auto-recording is on, and one second later sets DidGameStart.
 */
using UnityEngine;
using System.Collections;

public class PreloaderFinished : MonoBehaviour
{
    private GamePauseHandler _pauseHandler;
	// Use this for initialization
	void Start ()
    {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    public void StartGame()
    {
        // Cached because transition() keeps using it across its waits.
        _pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();
        _pauseHandler.DidGameStart = false;
        GameManager.Instance.OnSceneStart();
        StartCoroutine(transition());
    }

    IEnumerator transition()
    {
        yield return new WaitForSeconds(1f);
        if (GameManager.Instance.IsTutorial())
        {
            GameManager.Instance.GameStarted = true;
        }

        _pauseHandler.PauseGameTime(true);
        GameObject.Find("CanvasTransition").GetComponent<LoadingTransition>().StartTransition(true);
           
        yield return new WaitForSeconds(0.2f);
        
        GameManager.Instance.ShowAchievements = false; // Debug: Fix achievement

        if (GameManager.Instance.ShowAchievements && GameObject.Find("CanvasUI").GetComponent<PreAchievementsHandler>() != null)
            GameObject.Find("CanvasUI").GetComponent<PreAchievementsHandler>().OpenPopup();
        
        else
            _pauseHandler.PauseGameTime(false);

        GameManager.Instance.ShowAchievements = false;

        if (ReplayService.Manager.AutoRecording)
        {
            ReplayService.Manager.StartRecording();       
        }
    
        yield return new WaitForSeconds(1f);
        
        _pauseHandler.DidGameStart = true;
    }
}
