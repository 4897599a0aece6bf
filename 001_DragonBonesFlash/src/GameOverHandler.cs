/*
 * Shows the game-over popup on the shared "CanvasTransition/Popup" object, saves the run's score
 * for endless, boss-rush and survival modes, fills in the current and best score texts, and
 * freezes play through GamePauseHandler. Start must run before OpenPopup, because it caches the
 * popup root and the pause handler. Once the popup has opened, _didPopup blocks further opens and
 * lets Update turn the UIStart button into OnRestart. OnRestart shrinks the popup, then either
 * reloads the active scene or asks GameManager to start a new game in the current mode. OnContinue
 * instead resumes time and respawns at the last checkpoint, counting each continue.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.UI;
using Rewired;

public class GameOverHandler : MonoBehaviour
{
	/// <summary>
	/// Unit handed to the last OpenPopup or OnContinue call; its CharControl has its input
	/// released.
	/// </summary>
	private GameObject _lastUnit;
	private GameObject _popup;
	private GamePauseHandler _pauseHandler;
    /// <summary>
    /// Set by the first OpenPopup. While it is true, later OpenPopup calls return early and UIStart
    /// restarts the game.
    /// </summary>
    private bool _didPopup;
    /// <summary>
    /// Incremented once per OnContinue and read through GetContinues.
    /// </summary>
    private int _continues;
    private Player _rePlayer;

	void Start()
	{
        // Depends on objects named exactly "CanvasTransition" and "Popup". If either is missing,
        // the lookup yields null and the chained access throws.
        _popup = GameObject.Find ("CanvasTransition").transform.Find ("Popup").gameObject;

        _pauseHandler = GameObject.Find ("CanvasUI").GetComponent<GamePauseHandler>();

        _didPopup = false;
        _continues = 0;
        _rePlayer = ReInput.players.GetPlayer (0);
	}

	void Update()
	{
        if (_didPopup)
        {
            // GetButtonDown is true only on the frame the button goes down, so holding it restarts
            // once, not every frame.
            if (_rePlayer.GetButtonDown ("UIStart"))
            {
                OnRestart();
            }
        }
	}

    public void OpenPopup(GameObject lastAlien)
	{
        if (_didPopup)
            return;

        GameObject fadeOverlay = GameObject.Find ("CanvasTransition");
        fadeOverlay.GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceCamera;
        fadeOverlay.GetComponent<Canvas> ().worldCamera = Camera.main;

        // Hides the loading text under the fade, so only the popup shows on the transition canvas.
        GameObject.Find ("CanvasTransition").transform.Find ("LoadingFade/Text").gameObject.SetActive (false);

        GameObject canvasUI = GameObject.Find ("CanvasUI");
        canvasUI.GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceCamera;
        canvasUI.GetComponent<Canvas> ().worldCamera = Camera.main;

        _didPopup = true;

        _lastUnit = lastAlien;
        if (_lastUnit != null)
        {
            // A null unit is allowed; input is released only when a unit was passed.
            _lastUnit.GetComponent<CharControl> ().ReleaseInput ();
        }

        // Of the five sibling popups, only GameOverPopup is left active.
        _popup.transform.Find ("PowerUpPopup").gameObject.SetActive (false);
        _popup.transform.Find ("PausePopup").gameObject.SetActive (false);
        _popup.transform.Find ("GameOverPopup").gameObject.SetActive (true);
        _popup.transform.Find ("PostStoryPopup").gameObject.SetActive (false);
        _popup.transform.Find ("PreAchievements").gameObject.SetActive (false);

        // SAVE HIGH SCORE AFTER GAME OVER
        if (GameManager.Instance.Mode == GameMode.ENDLESS)
        {
            // Scores are saved before the Best texts below are read, so the best values shown can
            // already include this run. Campaign mode matches no branch here, so nothing is saved.
            SaveManager.Instance.SetLastScore (GameManager.Instance.GetCurrentScore (), GameManager.Instance.CurrentLevel);
            SaveManager.Instance.SetHighScoreEndless (GameManager.Instance.GetCurrentScore (), GameManager.Instance.CurrentLevel);
        }
        else if (GameManager.Instance.Mode == GameMode.BOSSRUSH)
        {
            SaveManager.Instance.SetHighScoreBoss (GameManager.Instance.GetCurrentScore (), GameManager.Instance.CurrentLevel);
        }
        else if (GameManager.Instance.Mode == GameMode.SURVIVAL)
        {
            SaveManager.Instance.SetHighScoreSurvival (GameManager.Instance.GetCurrentScore (), GameManager.Instance.CurrentLevel);
        }

        // UPDATE UI
        if (GameManager.Instance.Mode == GameMode.ENDLESS)
        {
            _popup.transform.Find ("GameOverPopup/Score/Level").gameObject.GetComponent<Text> ().text = LocalizableText.getLocalTextAt("game_lvl") + " " + GameManager.Instance.CurrentLevel; 
        }
        else if (GameManager.Instance.Mode == GameMode.BOSSRUSH)
        {
            _popup.transform.Find ("GameOverPopup/Score/Level").gameObject.GetComponent<Text> ().text = LocalizableText.getLocalTextAt("game_boss") + " " + GameManager.Instance.CurrentLevel; 
        }
        else if (GameManager.Instance.Mode == GameMode.SURVIVAL)
        {
            // Survival uses the literal "WAVE" instead of a localized key.
            _popup.transform.Find ("GameOverPopup/Score/Level").gameObject.GetComponent<Text> ().text = "WAVE" + " " + GameManager.Instance.CurrentLevel; 
        }        

        // "D6" pads to six digits: a score of 1234 shows as "001234". Longer numbers are not cut.
        _popup.transform.Find ("GameOverPopup/Score/Coins").gameObject.GetComponent<Text> ().text = GameManager.Instance.GetCurrentScore ().ToString ("D6");

        if (GameManager.Instance.Mode == GameMode.ENDLESS)
        {
            _popup.transform.Find ("GameOverPopup/Best/Level").gameObject.GetComponent<Text> ().text = LocalizableText.getLocalTextAt("game_lvl") + " " + SaveManager.Instance.GetHighLvlEndless (); 
            _popup.transform.Find ("GameOverPopup/Best/Coins").gameObject.GetComponent<Text> ().text = SaveManager.Instance.GetHighScoreEndless ().ToString ("D6");
        }
        else if (GameManager.Instance.Mode == GameMode.BOSSRUSH)
        {
            _popup.transform.Find ("GameOverPopup/Best/Level").gameObject.GetComponent<Text> ().text = LocalizableText.getLocalTextAt("game_boss") + " " + SaveManager.Instance.GetHighLvlBoss (); 
            _popup.transform.Find ("GameOverPopup/Best/Coins").gameObject.GetComponent<Text> ().text = SaveManager.Instance.GetHighScoreBoss ().ToString ("D6");
        }
        else if (GameManager.Instance.Mode == GameMode.SURVIVAL)
        {
            _popup.transform.Find ("GameOverPopup/Best/Level").gameObject.GetComponent<Text> ().text = "WAVE" + " " + SaveManager.Instance.GetHighLvlSurvival (); 
            _popup.transform.Find ("GameOverPopup/Best/Coins").gameObject.GetComponent<Text> ().text = SaveManager.Instance.GetHighScoreSurvival ().ToString ("D6");
        }

        // Web demo layout: the title and best-score block are hidden, the Demo block is shown, and
        // Score, Quit and Restart move to fixed anchored positions.
        if (SaveManager.WebDemoMode)
        {
            GameObject.Find ("RandomMissionUI/CanvasTransition").transform.Find ("LoadingFade/Text").gameObject.SetActive (false);

            _popup.transform.Find ("GameOverPopup/TitleImg").gameObject.SetActive (false);
            _popup.transform.Find ("GameOverPopup/Best").gameObject.SetActive (false);
            _popup.transform.Find ("GameOverPopup/Demo").gameObject.SetActive (true);
            _popup.transform.Find ("GameOverPopup/Score").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (190, -30);
            _popup.transform.Find ("GameOverPopup/Quit").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (130, -185);
            _popup.transform.Find ("GameOverPopup/Restart").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (250, -185);
        }

        // GamePauseHandler ignores this call until its DidGameStart is true, so a game over before
        // that leaves gameplay running.
        _pauseHandler.PauseGameTime (true);

        // OPEN POPUP
        _popup.SetActive (true);
        // The popup starts at zero scale and grows to full size over 0.15 seconds.
        GOMacros.SetScale (_popup.transform.Find ("GameOverPopup").gameObject, 0, 0, 0);
        LeanTween.scale (_popup.transform.Find ("GameOverPopup").gameObject, new Vector3 (1f, 1f, 1f), 0.15f);

        // Restart gets the initial selection, so a gamepad confirm press lands on it.
        UISelector.Instance.Select (_popup.transform.Find ("GameOverPopup/Restart").gameObject);

        // The gamepad canvas is hidden only when it exists. Otherwise the step is skipped.
        if (GameObject.Find ("RandomMissionUI/CanvasGamepad") != null)
        {
            GameObject.Find ("RandomMissionUI/CanvasGamepad").SetActive (false);
        }
        
        // Passes the run's score to the coin display on the main camera's UISceneHandler.
        Camera.main.GetComponent<UISceneHandler> ().UpdateCoins (GameManager.Instance.GetCurrentScore());
	}

    /// <summary>
    /// Resumes time, moves the camera back to GameManager.LastCheckpoint, lets GameManager
    /// continue, and counts the continue. The popup is not hidden here and _didPopup stays set.
    /// </summary>
    public void OnContinue(GameObject lastAlien)
    {
        _lastUnit = lastAlien;

        if (_lastUnit != null)
        {
            _lastUnit.GetComponent<CharControl> ().ReleaseInput ();
        }

        _pauseHandler.PauseGameTime (false);

        GameObject.Find ("Main Camera").GetComponent<CameraTarget> ().ResetCamera (GameManager.Instance.LastCheckpoint);

        GameManager.Instance.ContinueAlien ();
        _continues++;
    }
    /// <summary>
    /// Scene names containing "Boss" (case-sensitive) always reload the scene. Otherwise
    /// GameManager.OnGameOver runs first, then a new game starts for the mode. Endless tutorials
    /// reload the scene instead, and campaign mode gets only OnGameOver.
    /// </summary>
    public void OnRestart()
    {
        ClosePopup ();

        if (SceneManager.GetActiveScene ().name.Contains ("Boss"))
        {
            SceneManager.LoadScene (SceneManager.GetActiveScene().name);
        }
        else
        {
            GameManager.Instance.OnGameOver();

            if (GameManager.Instance.Mode == GameMode.ENDLESS)
            {
                if (GameManager.Instance.IsTutorial ())
                {
                    SceneManager.LoadScene (SceneManager.GetActiveScene().name);
                }
                else
                {
                    GameManager.Instance.StartNewEndlessGame ();
                }
            }
            else if (GameManager.Instance.Mode == GameMode.BOSSRUSH)
            {
                GameManager.Instance.StartNewBossGame ();
            }
            else if (GameManager.Instance.Mode == GameMode.SURVIVAL)
            {
                GameManager.Instance.StartNewSurvivalGame ();
            }
        }

        
    }

    public int GetContinues()
    {
        return _continues;
    }

    /// <summary>
    /// Shows the Ehdi and Links overlays and shifts both popups 120 units right. It hides Quit and
    /// Restart, then hands over to ShareScreenHandler. One second later every change is undone; the
    /// -120 shift cancels the +120, so the popups return to where they started.
    /// </summary>
    public void OnShare()
    {
        GameObject ehdi = _popup.transform.Find ("Ehdi").gameObject;
        GameObject links =  _popup.transform.Find ("Links").gameObject;

        ehdi.SetActive (true);
        links.SetActive (true);

        GOMacros.translateLocal (_popup.transform.Find ("GameOverPopup").gameObject, 120, 0, 0);
        GOMacros.translateLocal (_popup.transform.Find ("PostStoryPopup").gameObject, 120, 0, 0);

        _popup.transform.Find ("GameOverPopup/Quit").gameObject.SetActive (false);
        _popup.transform.Find ("GameOverPopup/Restart").gameObject.SetActive (false);

        _popup.transform.Find ("GameOverPopup").gameObject.GetComponent<ShareScreenHandler> ().OnShare ();

        LeanTween.delayedCall (1f, () => 
        {
            _popup.transform.Find ("GameOverPopup/Quit").gameObject.SetActive (true);
            _popup.transform.Find ("GameOverPopup/Restart").gameObject.SetActive (true);
            links.SetActive (false);
            ehdi.SetActive (false);
            GOMacros.translateLocal (_popup.transform.Find ("GameOverPopup").gameObject, -120, 0, 0);
            GOMacros.translateLocal (_popup.transform.Find ("PostStoryPopup").gameObject, -120, 0, 0);
        });
    }

    /// <summary>
    /// Only shows the loading fade and shrinks GameOverPopup to zero over 0.15 seconds. The popup
    /// root stays active and game time stays paused.
    /// </summary>
    public void ClosePopup()
    {
        GameObject.Find ("CanvasTransition").transform.Find ("LoadingFade").gameObject.SetActive (true);
        LeanTween.scale (_popup.transform.Find ("GameOverPopup").gameObject, new Vector3 (0f, 0f, 0f), 0.15f);
    }
}
