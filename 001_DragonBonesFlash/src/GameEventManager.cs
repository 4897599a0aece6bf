/*
 * A lazily created singleton that drives in-game event flow: the score display, the
 * continue-or-quit prompt after an entity dies, the stage-clear sequence, campaign dialogs, unlock
 * notices and the story ending. Because the class is not a MonoBehaviour, it runs its coroutines
 * on a GameEventRoutine component attached to a persistent "GameEventRoutines" object. Scene
 * objects are looked up by name on each use. ContinueOnEntityDeath and ExitStage store their
 * entity in _lastEntity, and later callbacks and coroutines hand that entity to mode-specific
 * handlers on CanvasUI. ExitStage starts three coroutines in parallel that share _clearDelay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameEventManager
{
	/// <summary>
	/// Created on the first read of Instance and never reset by this class.
	/// </summary>
	private static GameEventManager _instance;

	private GameObject _routineObject;
    private GameEventRoutine _routine;
    /// <summary>
    /// The entity from the latest ContinueOnEntityDeath or ExitStage call; a later call overwrites
    /// it before any pending callback reads it.
    /// </summary>
    private GameObject _lastEntity;

    /// <summary>
    /// Extra seconds that stageDidExit waits after its fixed 0.66 s. ExitStage resets it to 0, and
    /// stageClearEnd may add 3 to it.
    /// </summary>
    private float _clearDelay = 0f;

	public GameEventManager ()
	{
        Trace.Log("NEW GAME EVENT MANAGER");
	}

    public static GameEventManager Instance
	{
        get 
        {
            // init runs once, directly after construction, so _routine is set before any method
            // starts a coroutine.
            if (_instance == null) 
            {
                _instance = new GameEventManager();
                _instance.init();
            }
            return _instance;
		}
	}

	public void init()
	{
        // The object is reused when it is found by name, and DontDestroyOnLoad keeps a newly
        // created one alive across scene loads.
        _routineObject = GameObject.Find("GameEventRoutines");
        if (_routineObject == null)
        {
            _routineObject = new GameObject("GameEventRoutines");
            UnityEngine.Object.DontDestroyOnLoad(_routineObject);
            _routineObject.AddComponent<GameEventRoutine>();
        }
        _routine = _routineObject.GetComponent<GameEventRoutine> ();
	}

	public void UpdateScore(int score)
	{
        if (GameObject.Find ("CanvasUI")) 
		{
            // "D6" pads the score to six digits, so 42 shows as "000042".
            GameObject.Find("CanvasUI").transform.Find("Coins").gameObject.GetComponent<Text>().text = score.ToString("D6");
        }
	}

    public void ContinueOnEntityDeath(GameObject last)
    {
        _lastEntity = last;

        // Unity names instantiated copies with a "(Clone)" suffix, so this check stops a second
        // continue popup from opening while one is already shown.
        if (GameObject.Find("PopupContinue(Clone)") == null)
        {
            // In the tutorial, play continues at once, without a pause or a popup.
            if (GameManager.Instance.IsTutorial())
            {
                onContinueEntity();
            }
            else
            {
                // Game time is paused first. The popup later calls back either onContinueEntity or
                // onQuitEntity.
                GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>().PauseGameTime(true);
                GameObject instance = (GameObject)UnityEngine.Object.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupContinue"), Vector3.zero, default(Quaternion));
                instance.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
                instance.GetComponent<PopupContinueHandler>().SetCallBacks(onContinueEntity, onQuitEntity);
                FeedbackService.Manager.NotifWarning();
            }
        }
    }

    private void onContinueEntity()
	{
        // ENDLESS, BOSSRUSH and SURVIVAL go to GameOverHandler; every other mode, such as
        // CAMPAIGN, goes to PostStoryHandler.
        if (GameManager.Instance.Mode == GameMode.ENDLESS || GameManager.Instance.Mode == GameMode.BOSSRUSH || GameManager.Instance.Mode == GameMode.SURVIVAL)
        {
            GameObject.Find("CanvasUI").GetComponent<GameOverHandler>().OnContinue(_lastEntity);
        }
        else
        {
            GameObject.Find("CanvasUI").GetComponent<PostStoryHandler>().OnContinue(_lastEntity);
        }
    }

    private void onQuitEntity()
    {
        if (GameManager.Instance.Mode == GameMode.ENDLESS || GameManager.Instance.Mode == GameMode.BOSSRUSH || GameManager.Instance.Mode == GameMode.SURVIVAL)
        {
            GameObject.Find("CanvasUI").GetComponent<GameOverHandler>().OpenPopup(_lastEntity);
        }
        else
        {
            GameObject.Find("CanvasUI").GetComponent<PostStoryHandler>().OpenPopup(_lastEntity, false);
        }
    }

    public void ExitStage(GameObject last)
    {
        // The reset has to happen before the coroutines start, because stageClearEnd may add to
        // the value.
        _clearDelay = 0f;
        _lastEntity = last;

        GameObject transitionCanvas = GameObject.Find("CanvasTransition");
        transitionCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        transitionCanvas.GetComponent<Canvas>().worldCamera = Camera.main;
        GameObject.Find("CanvasTransition").transform.Find("LoadingFade").Find("Text").gameObject.SetActive(false);

        GameObject gameCanvas = GameObject.Find("CanvasUI");
        gameCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        gameCanvas.GetComponent<Canvas>().worldCamera = Camera.main;
        GamePauseHandler gamePause = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();

        gamePause.PauseGameTime(true);
        if (GameObject.Find("CanvasTransition"))
        {
            GameObject.Find("CanvasTransition").GetComponent<LoadingTransition>().StartTransition(false);
            GameObject.Find("CanvasTransition").transform.Find("LoadingFade").Find("Text").gameObject.SetActive(false);
        }

        // The Clear banner starts collapsed to scaleY 0. stageClear grows it to full height over
        // 0.1 s, and stageClearEnd collapses it again.
        GameObject clear = GameObject.Find("CanvasTransition").transform.Find("Clear").gameObject;
        clear.SetActive(true);
        clear.SetScale(1f, 0f, 1f);

        // WaitForSeconds counts scaled time, so at half speed the coroutine waits take twice as
        // long in real time; for example, 0.66 s becomes about 1.32 s.
        Time.timeScale = 0.5f;

        // All three coroutines start in the same frame and are ordered only by their waits: end of
        // frame, then 0.4 s, then 0.66 s plus _clearDelay.
        _routine.StartCoroutine(stageClear());
        _routine.StartCoroutine(stageClearEnd());
        _routine.StartCoroutine(stageDidExit());
        AudioManager.Instance.PlayOneShot((AudioClip)AssetManager.Instance.Load("Audio/powerup"), 1f);
    }

    private System.Collections.IEnumerator stageClear()
    {
        // This step runs before the first yield, so the counter is added synchronously inside
        // StartCoroutine, once per ExitStage.
        AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_STAGES, 1);
        yield return new WaitForEndOfFrame();

        if (GameObject.Find("CanvasTransition").transform.Find("Clear"))
        {
            GameObject clear = GameObject.Find("CanvasTransition").transform.Find("Clear").gameObject;
            LeanTween.scaleY(clear, 1f, 0.1f);
        }
        GameObject.Find("RandomMissionUI/CanvasGamepad")?.SetActive(false);
    }

    private System.Collections.IEnumerator stageClearEnd()
    {
        yield return new WaitForSeconds(0.4f);

        if (GameObject.Find("CanvasTransition").transform.Find("Clear"))
        {
            GameObject clear = GameObject.Find("CanvasTransition").transform.Find("Clear").gameObject;
            LeanTween.scaleY(clear, 0f, 0.1f);
        }

        if (GameManager.Instance.Mode == GameMode.ENDLESS && !GameManager.Instance.IsTutorial())
        {
            DailyService.Manager.UpdateDailyEndless();
            // When DidDailyEndless is 1, resuming play is pushed back by 3 s, so play resumes 3.66
            // scaled seconds after the exit.
            if (DailyService.Manager.DidDailyEndless == 1)
            {
                _clearDelay += 3f;
            }
            DailyService.Manager.PopupDailyQuests(false);
        }
    }

    private System.Collections.IEnumerator stageDidExit()
    {
        // The handler is fetched before waiting and is used after the delay.
        GamePauseHandler pause = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();
        yield return new WaitForSeconds(0.66f);

        // _clearDelay is read only after the 0.66 s wait. By then the 0.4 s step in stageClearEnd
        // has run, so its 3 s addition counts.
        yield return new WaitForSeconds(_clearDelay);

        pause.PauseGameTime(false);
        // This restores the half speed set in ExitStage.
        Time.timeScale = 1f;

        if (GameManager.Instance.Mode == GameMode.ENDLESS)
        {
            // The power-up screen shows after every fourth level: CurrentLevel 3, 7 and 11 give 4,
            // 8 and 12, each divisible by 4.
            if ((GameManager.Instance.CurrentLevel + 1) % 4 == 0)
            {
                PowerUpScreenHandler powerHandler = GameObject.Find("CanvasUI").GetComponent<PowerUpScreenHandler>();
                powerHandler.ShowPopUp(_lastEntity, true);
            }
            else
            {
                // In web demo mode, finishing level 5 opens the game-over popup instead of moving
                // to the next scene.
                if (SaveManager.WebDemoMode && GameManager.Instance.CurrentLevel == 5)
                {
                    GameOverHandler gameOver = GameObject.Find("CanvasUI").GetComponent<GameOverHandler>();
                    gameOver.OpenPopup(_lastEntity);
                }
                else
                {
                    GameManager.Instance.OnSceneEnd();
                }
            }
        }
		else if (GameManager.Instance.Mode == GameMode.CAMPAIGN)
        {
            // Campaign opens the post-story popup with true; the quit path in onQuitEntity passes
            // false.
            GameObject.Find("CanvasUI").GetComponent<PostStoryHandler>().OpenPopup(_lastEntity, true);
		}
        else if (GameManager.Instance.Mode == GameMode.BOSSRUSH)
        {
            // Other modes, such as SURVIVAL, resume time but get no follow-up step here.
            GameManager.Instance.OnSceneEnd();
        }
    }

    //dialog managers

	public void AddCampaignDialog (int sector, int level)
	{
        // The dialog is built after a delay of about one frame. Sector and level are 1-based, so
        // sector 1, level 2 reads Sectors[0].levels[1].
        LeanTween.delayedCall(0.016f, () => 
            {
        		DialogBoxHandler dialog = DialogManager.Instance.CreateDialog (GameObject.Find ("CanvasDialog"), SagaMapManager.Instance.Sectors [sector - 1].levels [level - 1].dialogSpeaker, SagaMapManager.Instance.Sectors [sector - 1].levels [level - 1].dialogText);
        		// The dim layer is made transparent, and the full-screen dialog surface takes
        		// neither clicks nor raycasts, so only the Box reacts to input.
        		dialog.gameObject.transform.Find ("Dim").gameObject.SetColor (0, 0, 0, 0);
        		dialog.gameObject.GetComponent<GenericButton> ().enabled = false;
        		dialog.gameObject.GetComponent<Button> ().interactable = false;
        		dialog.gameObject.GetComponent<Image> ().raycastTarget = false;
        		dialog.gameObject.transform.Find ("Box").gameObject.GetComponent<Button> ().interactable = true;
        		dialog.gameObject.transform.Find ("Box").gameObject.AddComponent<GenericButton> ();
        		// The dialog closes on its own after 6 s. The null check relies on Unity's
        		// equality for destroyed objects, so a dialog the player has already closed is
        		// skipped.
        		LeanTween.delayedCall (6f, () => 
                    {
                        if (dialog != null)
                        {
            			    dialog.GetComponentInChildren<DialogBoxHandler> ().ClosePopup ();
                        }
        		    });
        	});
	}

    public void EndlessUnlocked()
    {
        GameObject instance = (GameObject)UnityEngine.Object.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, default(Quaternion));
        instance.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
        instance.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_congratulations"), LocalizableText.getLocalTextAt("popup_endlessunlock"));
        instance.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
        // A notice popup whose callbacks are both null; the unlock is saved as it opens.
        SaveManager.Instance.SetEndlessUnlocked(true);
        FeedbackService.Manager.NotifSuccess();
    }

    public void StoryUnlockAlien(int sector)
    {
        // The list is indexed by sector: sector 0 plays "0_Intro" and sector 3 plays "3_Lucy".
        var endingMovies = new System.Collections.Generic.List<string>();
		endingMovies.Add("0_Intro");
		endingMovies.Add("1_Raffa");
		endingMovies.Add("2_Queen");
		endingMovies.Add("3_Lucy");
		endingMovies.Add("4_Matta");
		endingMovies.Add("5_Ballsy");

        GameObject transitionCanvas = GameObject.Find("CanvasTransition");
        transitionCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        transitionCanvas.GetComponent<Canvas>().worldCamera = Camera.main;
        GameObject gameCanvas = GameObject.Find("CanvasUI");
        gameCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        gameCanvas.GetComponent<Canvas>().worldCamera = Camera.main;

        // The stage and both backgrounds are hidden so that only the movie shows.
        GameObject game = GameObject.Find("GameStage");
		GameObject backgroundIn = GameObject.Find("Backgrounds/InnerArea");
		GameObject backgroundOut = GameObject.Find("Backgrounds/OuterArea");
        game.SetActive(false);
		backgroundIn.SetActive(false);
		backgroundOut.SetActive(false);

		GameObject movie = (GameObject)UnityEngine.Object.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupMovie/" + endingMovies[sector]));
		movie.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		movie.SetScale(1f, 1f, 1f);

        SaveManager.Instance.SetUnitUnlocked(sector, true);
        // Writes the unlock to disk now rather than waiting for a later save.
        PlayerPrefs.Save();
    }

    public void EndCampaignLevel(int sector, System.Action callback)
    {
        // An available sector of 5 or less goes through the map purchase check. If
        // CheckPurchaseMap returns true, the callback runs here; otherwise callback and
        // storyEndToMenu are handed over to it. Any other sector triggers the story ending.
        if (sector <= 5 && SaveManager.SectorAvailable(sector))
        {
            if (SagaMapManager.Instance.CheckPurchaseMap(callback, storyEndToMenu, sector))
            {
                callback();
            }
        }
        else
        {
            storyEnding();
        }
    }

    private void storyEnding()
    {
        // Both flags are set before the popup opens, and both popup buttons lead to
        // storyEndToMenu.
        SagaMapManager.Instance.TriggerEpilogue = true;
        SagaMapManager.Instance.TriggerPostCredits = true;
        GameObject instance = (GameObject)UnityEngine.Object.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, default(Quaternion));
        instance.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
        instance.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_congratulations"), LocalizableText.getLocalTextAt("popup_bossrushunlock"));
        instance.GetComponent<PopupConfirmHandler>().SetCallBacks(storyEndToMenu, storyEndToMenu);
        SaveManager.Instance.SetBossRushUnlocked(true);

        FeedbackService.Manager.NotifSuccess();
    }

    private void storyEndToMenu()
    {
        // Loads MapScreen through the UISceneHandler on the Main Camera.
        GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition("MapScreen");
    }
}
