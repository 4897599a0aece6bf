/*
 * Pauses gameplay by disabling each enabled MonoBehaviour under "GameStage", pausing its particle
 * systems and AnimatorBase rigs, and pausing all LeanTween tweens. It records what it stopped, so
 * resuming restarts exactly those. The pause popup, opened by UIStart or Escape, by application
 * pause or by other callers, drives this through PauseGameTime, and GameOverHandler calls
 * PauseGameTime too. Nothing pauses or opens until DidGameStart is set true. Quit and restart go
 * through confirm dialogs, then hand off to PostStoryHandler in campaign mode or to
 * GameOverHandler otherwise, both taken from this same GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class GamePauseHandler : MonoBehaviour
{
    private GameObject _popup;
    private Image _audioImage;

	/// <summary>
	/// Makes pause and resume each take effect once. Repeated calls with the same value do nothing.
	/// </summary>
	private bool _paused = false;
    /// <summary>
    /// Components that were enabled when the pause began; only these are re-enabled on resume.
    /// </summary>
    private List<MonoBehaviour> _pausedBehaviors = new List<MonoBehaviour> ();
    private List<ParticleSystem> _pausedParticles = new List<ParticleSystem> ();
    private List<AnimatorBase> _pausedAnimatorRigs = new List<AnimatorBase> ();

	/// <summary>
	/// Set at the end of OpenPopup. It is cleared only when the close tween finishes, not when
	/// ClosePopup is called.
	/// </summary>
	private bool _popupOpened;
    /// <summary>
    /// While true, OnApplicationPause does not open the pause popup. Resuming time clears it.
    /// </summary>
    private bool _watchingAd;

    /// <summary>
    /// Until some caller sets this true, PauseGameTime and OpenPopup return at once.
    /// </summary>
    public bool DidGameStart = false;

    private Player _rePlayer;

    private static GamePauseHandler _instance;
    public static  GamePauseHandler Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        // Whichever instance ran Awake last becomes Instance, and OnDestroy clears it back to
        // null.
        _instance = this;
        _rePlayer = ReInput.players.GetPlayer (0);
    }

    void Start()
	{
        _popup = GameObject.Find ("CanvasTransition").transform.Find ("Popup").gameObject;

        // The sound icon is cached and set from the saved audio flag before the player can toggle
        // it.
        _audioImage = _popup.transform.Find ("PausePopup").Find ("Image").Find ("Sound").Find("Image").GetComponent<Image> ();
        updateAudioIcon ();

        GameObject.Find ("CanvasGamepad").transform.Find ("Controls").gameObject.GetComponent<VirtualPadHandler> ().Init ();

        _popupOpened = false;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    void Update()
    {
        // Back input is ignored while an AndroidBackButtonPopup instance exists.
        if ((_rePlayer.GetButtonDown ("UIStart") || Input.GetKeyDown(KeyCode.Escape)) && AndroidBackButtonPopup.Instance == null) 
        {
            doBackAction ();
        }
    }

    /// <summary>
    /// Marks an ad as playing, so the next application pause does not open the pause popup. Also
    /// releases input on the unit the main camera follows.
    /// </summary>
    public void WillWatchAd(bool b)
    {
        _watchingAd = true;

        GameObject alien = GameObject.Find ("Main Camera").GetComponent<CameraTarget> ().TargetObject;
        alien.GetComponent<CharControl> ().ReleaseInput ();
    }

    public void PauseGameTime(bool pause)
    {
        if (!DidGameStart)
            return;

        if (pause && !_paused)
        {
            _paused = true;

            // Clears the lists left from an earlier pause; TrimExcess also drops their spare
            // capacity.
            _pausedBehaviors.Clear ();
            _pausedBehaviors.TrimExcess ();
            _pausedParticles.Clear ();
            _pausedParticles.TrimExcess ();
            _pausedAnimatorRigs.Clear ();
            _pausedAnimatorRigs.TrimExcess ();

            // Tweens are paused before GameStage is looked up. If GameStage is missing, the method
            // returns with _paused already true, so a later resume still resumes the tweens.
            LeanTween.pauseAll ();

            GameObject gameStage = GameObject.Find ("GameStage");

            if (gameStage == null)
                return;

            // Includes GameStage itself and, by Unity's default, only its active descendants.
            Transform[] transforms = gameStage.GetComponentsInChildren<Transform> ();
            for (int i=0; i<transforms.Length; i++)
            {
                MonoBehaviour[] behaviours = transforms [i].gameObject.GetComponents<MonoBehaviour> ();
                for (int j=0; j<behaviours.Length; j++)
                {
                    Renderer r = transforms [i].GetComponent<Renderer> ();

                    // Only enabled components are disabled and recorded, so ones already off stay
                    // off after resume.
                    if (behaviours [j].enabled && behaviours [j] != r)
                    {
                        _pausedBehaviors.Add (behaviours [j]);
                        behaviours [j].enabled = false;
                    }
                }
                    
                ParticleSystem ps = transforms [i].GetComponent<ParticleSystem>();

                if (ps != null)
                {
                    _pausedParticles.Add (ps);
                    // Pause(true) also pauses child particle systems.
                    ps.Pause (true);
                }

                AnimatorBase animator = transforms [i].GetComponent<AnimatorBase> ();
                if (animator != null)
                {
                    _pausedAnimatorRigs.Add (animator);
                    // Each rig is recorded, so resume calls Resume(true) on it.
                    animator.Resume (false);
                }

            }

        }
        else if (!pause && _paused)
        {
            _watchingAd = false;

            _paused = false;

            LeanTween.resumeAll ();

            // Null checks skip objects destroyed while the game was paused.
            foreach (var mb in _pausedBehaviors)
            {
                if (mb != null)
                {
                    mb.enabled = true;
                }
            }
            _pausedBehaviors.Clear();
            _pausedBehaviors.TrimExcess ();

            foreach (var ps in _pausedParticles)
            {
                if (ps != null)
                {
                    ps.Play (true);
                }
            }
            _pausedParticles.Clear();
            _pausedParticles.TrimExcess ();

            foreach (var animator in _pausedAnimatorRigs)
            {
                if (animator != null)
                {
                    animator.Resume (true);
                }
            }
            _pausedAnimatorRigs.Clear();
            _pausedAnimatorRigs.TrimExcess ();
        }
    }

	/// <summary>
	/// Opens the pause popup only once play has started and the popup is not already open. It
	/// releases the followed unit's input, pauses time and background audio, and grows PausePopup
	/// from zero over 0.15 seconds.
	/// </summary>
	public void OpenPopup()
	{
        if (!DidGameStart)
            return;

		if (_popupOpened)
			return;

        GameObject alien = GameObject.Find ("Main Camera").GetComponent<CameraTarget> ().TargetObject;
		alien.GetComponent<CharControl> ().ReleaseInput ();

        _popup.transform.Find ("PowerUpPopup").gameObject.SetActive (false);
        _popup.transform.Find ("PausePopup").gameObject.SetActive (true);
        _popup.transform.Find ("GameOverPopup").gameObject.SetActive (false);
        _popup.transform.Find ("PostStoryPopup").gameObject.SetActive (false);
        _popup.transform.Find ("PreAchievements").gameObject.SetActive (false);

        // PauseGameTime pauses every existing tween, and the scale tween is created after it.
        PauseGameTime (true);
        _popup.SetActive(true);
		GOMacros.SetScale (_popup.transform.Find ("PausePopup").gameObject, 0,0,0f);
        // Stops any scale tween still running on PausePopup before starting the grow tween.
        LeanTween.cancel (_popup.transform.Find ("PausePopup").gameObject);
        LeanTween.scale (_popup.transform.Find ("PausePopup").gameObject, new Vector3(1f,1f,1f), 0.15f);

        AudioManager.Instance.PauseBackground (true);
		_popupOpened = true;

        UISelector.Instance.Select (_popup.transform.Find ("PausePopup/Image/Resume").gameObject);
	}

    public void ClosePopup()
	{
		if (!_popupOpened)
			return;

		// Time resumes at once, but the popup is hidden and _popupOpened is cleared only after the
		// 0.15-second shrink. During the shrink, a back press calls ClosePopup again, which
		// restarts the shrink.
		PauseGameTime(false);

        LeanTween.cancel (_popup.transform.Find ("PausePopup").gameObject);
        LeanTween.scale (_popup.transform.Find ("PausePopup").gameObject, new Vector3(0f,0f,0f), 0.15f).setOnComplete(()=>
        {
            _popup.SetActive (false);
            _popupOpened = false;
        });

		AudioManager.Instance.PauseBackground (false);
	}

	public void OnApplicationPause()
	{
        // Auto-opens only when no popup is showing, no "PopupContinue(Clone)" object exists and no
        // ad is playing.
        if (!_popupOpened && !_popup.activeSelf && GameObject.Find ("PopupContinue(Clone)") == null && !_watchingAd)
        {
            OpenPopup ();
        }
	}

	public void OnApplicationFocus()
	{
	}

    private void doBackAction()
    {
        // Opens only when both the flag and the popup root are off, and closes only when both are
        // on. If the root is active while the flag is off, as when GameOverHandler shows its
        // popup, back does nothing.
        if (!_popupOpened && !_popup.activeSelf)
        {
            OpenPopup ();
        }
        else
        {
            if (_popupOpened && _popup.active)
            {
                ClosePopup ();
            }
        }
    }

    public void QuitConfirm()
    {
        // The confirm dialog is parented under CanvasTransition with worldPositionStays false, so
        // it keeps its local layout.
        GameObject confirm = (GameObject)GameObject.Instantiate ( AssetManager.Instance.Load ("UI/Popup/PopupConfirm"), Vector3.zero, default(Quaternion)); 
        confirm.transform.SetParent(GameObject.Find ("CanvasTransition").transform, false);

        List<string> quips = new List<string> ();
        quips.Add (LocalizableText.getLocalTextAt ("pause_quit_mes1"));
        quips.Add (LocalizableText.getLocalTextAt ("pause_quit_mes2"));
        quips.Add (LocalizableText.getLocalTextAt ("pause_quit_mes3"));
        quips.Add (LocalizableText.getLocalTextAt ("pause_quit_mes4"));
        // Random.Range with integers excludes the upper bound, so this picks one of the four
        // quips, indexes 0 to 3.
        confirm.GetComponent<PopupConfirmHandler> ().SetText (LocalizableText.getLocalTextAt ("pause_quit"), quips [Random.Range (0, quips.Count)]);

        // QuitGame runs on confirm; declining has no callback.
        confirm.GetComponent<PopupConfirmHandler> ().SetCallBacks (QuitGame, null);

        FeedbackManager.Instance.NotifWarning ();
    }

    public void QuitGame()
	{
        ClosePopup ();

        // Each quit adds one to the saved play count kept under the rating key.
        SaveManager.Instance.SetRatingPlays (SaveManager.Instance.GetRatingPlays() + 1);

		GameManager.Instance.OnGameOver ();

        // Campaign runs return to MapScreen; every other mode returns to MainMenu.
        if (GameManager.Instance.Mode == GameMode.CAMPAIGN)
        {
            gameObject.GetComponent<PostStoryHandler> ().ClosePopup ();

            // IF WATCHING STORY, RETURN TO LEVEL MENU
            GameObject.Find ("Main Camera").GetComponent<UISceneHandler> ().LoadNewSceneWithTransition ("MapScreen");
        }
        else
        {
            gameObject.GetComponent<GameOverHandler> ().ClosePopup ();

            // IF NOT WATCHING STORY, RETURN TO MENU SCREEN

            GameObject.Find ("Main Camera").GetComponent<UISceneHandler> ().LoadNewSceneWithTransition ("MainMenu");
        }

    }

    public void RestartConfirm()
    {
        GameObject confirm = (GameObject)GameObject.Instantiate ( AssetManager.Instance.Load ("UI/Popup/PopupConfirm"), Vector3.zero, default(Quaternion)); 
        confirm.transform.SetParent(GameObject.Find ("CanvasTransition").transform, false);

        List<string> quips = new List<string> ();
        quips.Add (LocalizableText.getLocalTextAt ("pause_quit_mes1"));
        quips.Add (LocalizableText.getLocalTextAt ("pause_quit_mes2"));
        quips.Add (LocalizableText.getLocalTextAt ("pause_quit_mes3"));
        quips.Add (LocalizableText.getLocalTextAt ("pause_quit_mes4"));
        // Uses a literal "Restart?" title but the same quit quips.
        confirm.GetComponent<PopupConfirmHandler> ().SetText ("Restart?", quips [Random.Range (0, quips.Count)]);

        confirm.GetComponent<PopupConfirmHandler> ().SetCallBacks (RestartGame, null);
        FeedbackManager.Instance.NotifWarning ();
    }

    public void RestartGame()
    {
        ClosePopup ();
        if (GameManager.Instance.Mode == GameMode.CAMPAIGN)
        {
            gameObject.GetComponent<PostStoryHandler> ().OnRestart ();
        }
        else
        {
            // GameOverHandler.OnRestart reloads the scene or starts a new game for the current
            // mode.
            gameObject.GetComponent<GameOverHandler> ().OnRestart();
        }
    }

    public void ToggleSound()
    {
        AudioManager.Instance.ToggleSound ();
        updateAudioIcon ();
    }
    /// <summary>
    /// Picks the on or off sprite from the saved audio flag. It runs in Start and after each
    /// toggle, so the icon matches the saved state.
    /// </summary>
    private void updateAudioIcon()
    {
        if (SaveManager.Instance.GetAudioOn ())
        {
            _audioImage.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/img_audio_on");
        }
        else
        {
            _audioImage.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/img_audio_off");
        }
    }
}
