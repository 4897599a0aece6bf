/*
 * Runs the end-of-level popup for story levels. OpenPopup pauses game time, hides the sibling
 * popups, writes the current and best score and saves the sector data. When the level was
 * finished, it then has UpdateStars award stars and reveals the buttons through LeanTween delayed
 * calls spaced in 0.33 s steps. Update waits for a "UIStart" press once a popup is open and sends
 * it to OnNextLevel or OnRestart, both of which close the popup and unpause. OnContinue counts
 * continues, which decide the second star, and UpdateStars must set _currentStars before OpenPopup
 * computes its delays.
 */
using UnityEngine;
using UnityEngine.UI;

///<summary>
/// <c>PostStoryHandler</c> class handles the ending of story levels.
/// </summary>
public class PostStoryHandler : MonoBehaviour
{
    /// <summary>
    /// Unit whose CharControl input is released when the popup opens or play continues; may be
    /// null.
    /// </summary>
    private GameObject _lastUnit;
    private GameObject _popup;
    private GamePauseHandler _pauseHandler;

    /// <summary>
    /// Stars earned this run, 1 to 3 once UpdateStars has run; it stays 0 until then and keeps its
    /// last value on later failure popups.
    /// </summary>
    private int _currentStars;

    /// <summary>
    /// Times OnContinue has run since Start; only a count of zero earns the second star, and it is
    /// logged when 1-1 is finished.
    /// </summary>
    private int _continues;

    /// <summary>
    /// Gates input in Update; OpenPopup sets it, ClosePopup and OnContinue clear it.
    /// </summary>
    private bool _didPopup;
    /// <summary>
    /// True when the last OpenPopup was a level completion, which makes the start button go to the
    /// next level instead of restarting.
    /// </summary>
    private bool _ended;

    /// <summary>
    /// Rewired player polled for the "UIStart" button.
    /// </summary>
    private Rewired.Player _rePlayer;

    /// <summary>
    /// Runs at the start of the object's script.
    /// </summary>
    void Start()
    {
        // GameObject.Find only finds active objects, so "CanvasTransition" must be active here;
        // Transform.Find also reaches inactive children, so "Popup" may start hidden.
        _popup = GameObject.Find("CanvasTransition").transform.Find("Popup").gameObject;
        _pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();

        _continues = 0;

        _rePlayer = Rewired.ReInput.players.GetPlayer(0);
    }

    /// <summary>
    /// Runs once per frame.
    /// </summary>
    void Update()
    {
        if (_didPopup)
        {
            // GetButtonDown is true only on the frame of the press, and both handlers call
            // ClosePopup, which clears _didPopup, so one press triggers one action.
            if (_rePlayer.GetButtonDown("UIStart"))
            {
                if (_ended)
                    OnNextLevel();
                else
                    OnRestart();
            }
        }
    }

    /// <summary>
    /// Updates the star displays on the post story popup.
    /// </summary>
    private void UpdateStars()
    {
        // Both canvases are switched to render through Camera.main, and the loading fade's text is
        // hidden before the stars animate.
        GameObject canvas = GameObject.Find("CanvasTransition");
        canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        canvas.GetComponent<Canvas>().worldCamera = Camera.main;
        GameObject loadingText = GameObject.Find("CanvasTransition").transform.Find("LoadingFade/Text").gameObject;
        loadingText.SetActive(false);

        canvas = GameObject.Find("CanvasUI");
        canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        canvas.GetComponent<Canvas>().worldCamera = Camera.main;

        // Resumes paused tweens on this object, which is the object the star delayed calls below
        // are attached to.
        LeanTween.resume(gameObject);

        // The first star is always awarded. Each awarded star is delayed by 0.33 s times the
        // running count, so skipped stars leave no gap: with no continues but rescues left, only
        // stars 1 and 2 show, at 0.33 s and 0.66 s.
        _currentStars = 1;
        LeanTween.delayedCall(gameObject, 0.33f * _currentStars, () => {
            GameObject star = _popup.transform.Find("PostStoryPopup/1").gameObject;
            GameObject score = _popup.transform.Find("PostStoryPopup/1/Text").gameObject;
            // Swaps in the filled sprite, pops the star to full size with an overshoot ease, fades
            // it to opaque white, and shrinks and fades out its text over 0.2 s.
            star.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Version6/icon_star_exit_full");
            LeanTween.resume(star);
            LeanTween.resume(score);
            LeanTween.scale(star.GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.5f).setEase(LeanTweenType.easeOutBack);
            LeanTween.color(star.GetComponent<RectTransform>(), new Color(1, 1, 1, 1), 0.5f);
            LeanTween.scale(score.GetComponent<RectTransform>(), Vector3.zero, 0.2f);
            LeanTween.alphaText(score.GetComponent<RectTransform>(), 0, 0.2f);
            
            // Parented with worldPositionStays false, so the particle sits at the star's local
            // origin at unit scale.
            var star_pop = (GameObject) GameObject.Instantiate(AssetManager.Instance.Load("Particles/GalakZ/StarPop"), Vector3.zero, default(Quaternion));
            star_pop.transform.SetParent(star.GetComponent<RectTransform>(), false);
            GOMacros.SetScale(star_pop, 1, 1, 1);
        });

        // The second star requires finishing without any continue.
        if (_continues == 0)
        {
            _currentStars++;
            LeanTween.delayedCall(gameObject, 0.33f * _currentStars, () => {
                GameObject star = _popup.transform.Find("PostStoryPopup/2").gameObject;
                GameObject score = _popup.transform.Find("PostStoryPopup/2/Text").gameObject;
                star.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Version6/icon_star_noDeath_full");
                LeanTween.resume(star);
                LeanTween.resume(score);
                LeanTween.scale(star.GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.5f).setEase(LeanTweenType.easeOutBack);
                LeanTween.color(star.GetComponent<RectTransform>(), new Color(1, 1, 1, 1), 0.5f);
                LeanTween.scale(score.GetComponent<RectTransform>(), Vector3.zero, 0.2f);
                LeanTween.alphaText(score.GetComponent<RectTransform>(), 0, 0.2f);
                
                var star_pop = (GameObject) GameObject.Instantiate(AssetManager.Instance.Load("Particles/GalakZ/StarPop"), Vector3.zero, default(Quaternion));
                star_pop.transform.SetParent(star.GetComponent<RectTransform>(), false);
                GOMacros.SetScale(star_pop, 1, 1, 1);
            });
        }

        // The third star requires that no active object tagged "Rescue" is left in the scene.
        GameObject[] rescue = GameObject.FindGameObjectsWithTag("Rescue");
        if (rescue.Length == 0)
        {
            _currentStars++;
            LeanTween.delayedCall(gameObject, 0.33f * _currentStars, () => {
                GameObject star = _popup.transform.Find("PostStoryPopup/3").gameObject;
                GameObject score = _popup.transform.Find("PostStoryPopup/3/Text").gameObject;
                star.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Version6/icon_star_collect_full");
                LeanTween.resume(star);
                LeanTween.resume(score);
                LeanTween.scale(star.GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.5f).setEase(LeanTweenType.easeOutBack);
                LeanTween.color(star.GetComponent<RectTransform>(), new Color(1, 1, 1, 1), 0.5f);
                LeanTween.scale(score.GetComponent<RectTransform>(), Vector3.zero, 0.2f);
                LeanTween.alphaText(score.GetComponent<RectTransform>(), 0, 0.2f);
                
                var star_pop = (GameObject) GameObject.Instantiate(AssetManager.Instance.Load("Particles/GalakZ/StarPop"), Vector3.zero, default(Quaternion));
                star_pop.transform.SetParent(star.GetComponent<RectTransform>(), false);
                GOMacros.SetScale(star_pop, 1, 1, 1);
            });
        }

        // CurrentSector and CurrentLevel are 1-based, hence the -1 when indexing.
        SagaMapManager.SectorData sectorData = SagaMapManager.Instance.Sectors[GameManager.Instance.CurrentSector - 1];
        SagaMapManager.LevelData levelData = sectorData.levels[GameManager.Instance.CurrentLevel - 1];
        // levelData.stars still holds the previous best here, because it is raised only below. The
        // bonus is therefore paid only the first time a level reaches 3 stars. Example: in sector
        // 2 the bonus shows "+200" at 1.32 s and adds 200 coins when that call fires.
        if (_currentStars == 3 && levelData.stars != 3)
        {
            LeanTween.delayedCall(gameObject, 0.33f * 4, () => {
                int extraCoins = GameManager.Instance.CurrentSector * 100;
                GameObject star = _popup.transform.Find("PostStoryPopup/Bonus").gameObject;
                star.GetComponentInChildren<Text>().text = "+" + extraCoins;
                LeanTween.resume(star);
                LeanTween.scale(star.GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.5f).setEase(LeanTweenType.easeOutBack);
                
                var star_pop = (GameObject) GameObject.Instantiate(AssetManager.Instance.Load("Particles/GalakZ/StarPop"), Vector3.zero, default(Quaternion));
                star_pop.transform.SetParent(star.GetComponent<RectTransform>(), false);
                GOMacros.SetScale(star_pop, 1, 1, 1);

                SaveManager.Instance.AddCoins(extraCoins);
            });
        }

        // Stored stars and score only ever go up.
        if (levelData.stars < _currentStars)
            levelData.stars = _currentStars;
        if (levelData.score < GameManager.Instance.GetCurrentScore())
            levelData.score = GameManager.Instance.GetCurrentScore();

        // Writes the updated level and sector back into the manager's arrays. SaveSectors is not
        // called here; OpenPopup's save runs before UpdateStars.
        sectorData.levels[GameManager.Instance.CurrentLevel - 1] = levelData;
        SagaMapManager.Instance.Sectors[GameManager.Instance.CurrentSector - 1] = sectorData;
    }

    ///<summary>
    /// <c>OpenPopup</c> opens the endgame popup screen.
    ///</summary>
    public void OpenPopup(GameObject lastAlien, bool end = false)
    {
        // Preselects Next at once; the final selection comes from a delayed call once the buttons
        // have appeared.
        UISelector.Instance.Select(_popup.transform.Find("PostStoryPopup/Next").gameObject);

        _didPopup = true;
        _ended = end;
        _lastUnit = lastAlien;

        // A null unit is allowed; its input is simply not released.
        if (_lastUnit != null)
            _lastUnit.GetComponent<CharControl>().ReleaseInput();

        // Of these popups, only PostStoryPopup is left visible.
        _popup.transform.Find("PowerUpPopup").gameObject.SetActive(false);
        _popup.transform.Find("PausePopup").gameObject.SetActive(false);
        _popup.transform.Find("GameOverPopup").gameObject.SetActive(false);
        _popup.transform.Find("PostStoryPopup").gameObject.SetActive(true);
        

        _popup.transform.Find("PreAchievements").gameObject.SetActive(false);

        SagaMapManager.SectorData sectorData = SagaMapManager.Instance.Sectors[GameManager.Instance.CurrentSector - 1];
        SagaMapManager.LevelData levelData = sectorData.levels[GameManager.Instance.CurrentLevel - 1];

        string coinsStr = "";

        _popup.transform.Find("PostStoryPopup/Score/Level").gameObject.GetComponent<Text>().text = GameManager.Instance.CurrentSector + " - " + GameManager.Instance.CurrentLevel;
        // "D6" pads to six digits, so a score of 1234 shows as "001234"; coinsStr is empty and
        // adds nothing.
        _popup.transform.Find("PostStoryPopup/Score/Coins").gameObject.GetComponent<Text>().text = GameManager.Instance.GetCurrentScore().ToString("D6") + coinsStr;

        _popup.transform.Find("PostStoryPopup/Best/Level").gameObject.GetComponent<Text>().text = GameManager.Instance.CurrentSector + " - " + GameManager.Instance.CurrentLevel;
        // The high score is updated before the best score is shown, so "Best" already includes
        // this run.
        levelData.setHighScore(GameManager.Instance.GetCurrentScore());
        _popup.transform.Find("PostStoryPopup/Best/Coins").gameObject.GetComponent<Text>().text = levelData.score.ToString("D6");

        sectorData.levels[GameManager.Instance.CurrentLevel - 1] = levelData;
        SagaMapManager.Instance.Sectors[GameManager.Instance.CurrentSector - 1] = sectorData;
        SagaMapManager.Instance.SaveSectors();

        // Resets all three stars to empty sprites so UpdateStars can fill only the ones earned.
        _popup.transform.Find("PostStoryPopup/1").gameObject.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Version6/icon_star_exit_empty");
        _popup.transform.Find("PostStoryPopup/2").gameObject.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Version6/icon_star_noDeath_empty");
        _popup.transform.Find("PostStoryPopup/3").gameObject.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Version6/icon_star_collect_empty");

        // Game time is paused while the popup is open; every exit path unpauses it.
        _pauseHandler.PauseGameTime(true);

        // On completion, every button is hidden until the stars have finished animating.
        if (_ended)
        {
            _popup.transform.Find("PostStoryPopup/Quit").gameObject.SetActive(false);
            _popup.transform.Find("PostStoryPopup/Restart").gameObject.SetActive(false);
            _popup.transform.Find("PostStoryPopup/Next").gameObject.SetActive(false);
            _popup.transform.Find("PostStoryPopup/Share").gameObject.SetActive(false);
            _popup.transform.Find("PostStoryPopup/Replay").gameObject.SetActive(false);
            

            // Finishing level 1-3 fires the endless-unlock event, only while endless mode is not
            // yet unlocked.
            if (GameManager.Instance.CurrentSector == 1 && GameManager.Instance.CurrentLevel == 3)
            {
                if (!SaveManager.Instance.GetEndlessUnlocked())
                {
                    GameEventManager.Instance.EndlessUnlocked();
                }
            }

            // UpdateStars must run before the delays below, because they read _currentStars.
            UpdateStars();

            // Buttons appear two steps after the last star: with 3 stars that is 0.33 × 5 = 1.65
            // s, after the 1.32 s bonus.
            LeanTween.delayedCall(gameObject, 0.33f * (_currentStars + 2), () => {
                LeanTween.resume(_popup.transform.Find("PostStoryPopup/Quit").gameObject);
                LeanTween.resume(_popup.transform.Find("PostStoryPopup/Restart").gameObject);
                LeanTween.resume(_popup.transform.Find("PostStoryPopup/Next").gameObject);
                LeanTween.resume(_popup.transform.Find("PostStoryPopup/Share").gameObject);
                LeanTween.resume(_popup.transform.Find("PostStoryPopup/Replay").gameObject);

                // Alpha is set to 0 and then tweened to opaque over 0.2 s, so the buttons fade in.
                GOMacros.SetColor(_popup.transform.Find("PostStoryPopup/Quit").gameObject, 255, 255, 255, 0);
                GOMacros.SetColor(_popup.transform.Find("PostStoryPopup/Restart").gameObject, 255, 255, 255, 0);
                GOMacros.SetColor(_popup.transform.Find("PostStoryPopup/Next").gameObject, 255, 255, 255, 0);
                GOMacros.SetColor(_popup.transform.Find("PostStoryPopup/Share").gameObject, 255, 255, 255, 0);
                GOMacros.SetColor(_popup.transform.Find("PostStoryPopup/Replay").gameObject, 255, 255, 255, 0);

                LeanTween.color(_popup.transform.Find("PostStoryPopup/Quit").gameObject.GetComponent<RectTransform> (), new Color(1, 1, 1, 1), 0.2f);
                LeanTween.color(_popup.transform.Find("PostStoryPopup/Restart").gameObject.GetComponent<RectTransform> (), new Color(1, 1, 1, 1), 0.2f);
                LeanTween.color(_popup.transform.Find("PostStoryPopup/Next").gameObject.GetComponent<RectTransform>(), new Color(1, 1, 1, 1), 0.2f);
                LeanTween.color(_popup.transform.Find("PostStoryPopup/Share").gameObject.GetComponent<RectTransform> (), new Color(1, 1, 1, 1), 0.2f);
                LeanTween.color(_popup.transform.Find("PostStoryPopup/Replay").gameObject.GetComponent<RectTransform> (), new Color(1, 1, 1, 1), 0.2f);

                _popup.transform.Find("PostStoryPopup/Quit").gameObject.SetActive(true);
                _popup.transform.Find("PostStoryPopup/Restart").gameObject.SetActive(true);

                // Quit and Restart get fixed anchored positions in the completion layout.
                _popup.transform.Find("PostStoryPopup/Quit").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-120, -280);
                _popup.transform.Find("PostStoryPopup/Restart").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -280);

                _popup.transform.Find("PostStoryPopup/Next").gameObject.SetActive(true);
                _popup.transform.Find("PostStoryPopup/Share").gameObject.SetActive(true);
                _popup.transform.Find("PostStoryPopup/Replay").gameObject.SetActive(true);

                GameManager.Instance.UpdateCampaignLevels();
            });
        }
        else
        {
            // On failure no stars are awarded; only the coin display is updated with the current
            // score.
            Camera.main.GetComponent<UISceneHandler>().UpdateCoins(GameManager.Instance.GetCurrentScore());
        }

        // Daily story progress counts only completed levels.
        if (_ended)
        {
            DailyManager.Instance.UpdateDailyStory();
        }
        // Daily quests pop up five steps after the stars; with 3 stars that is 2.64 s, and on a
        // first failure popup (0 stars) it is 1.65 s.
        LeanTween.delayedCall(gameObject, (0.33f * (_currentStars + 5)), () => {
            DailyManager.Instance.PopupDailyQuests(false);
        });

        _popup.SetActive(true);

        // The popup scales from zero to full size over 0.15 s.
        GOMacros.SetScale(_popup.transform.Find("PostStoryPopup").gameObject, 0, 0, 0);
        LeanTween.scale(_popup.transform.Find("PostStoryPopup").gameObject, new Vector3(1, 1, 1), 0.15f);

        // Finishing sector 1, level 1 is logged together with the number of continues used.
        if (sectorData.index == 1 && levelData.index == 1)
        {
            AnalyticsService.Manager.LogFTUEGeneric("Finish 1-1", _continues);
        }

        // Selects Next after a completion or Restart after a failure, once the buttons have had
        // time to appear.
        LeanTween.delayedCall(gameObject, 0.33f * (_currentStars + 2), () => {
            if (_ended)
                UISelector.Instance.Select(_popup.transform.Find("PostStoryPopup/Next").gameObject);
            else
                UISelector.Instance.Select(_popup.transform.Find("PostStoryPopup/Restart").gameObject);
        });

        // If an active "RandomMissionUI/CanvasGamepad" exists, it is hidden while the popup is
        // shown.
        if (GameObject.Find("RandomMissionUI/CanvasGamepad") is GameObject mission)
        {
            mission.SetActive(false);
        }
    }

    ///<summary>
    /// <c>ClosePopup</c> closes the endgame popup screen.
    ///</summary>
    public void ClosePopup()
    {
        // Clearing the flag stops Update from acting on further presses. The popup is only scaled
        // to zero, not deactivated, and the loading fade is shown.
        _didPopup = false;
        GameObject.Find("CanvasTransition").transform.Find("LoadingFade").gameObject.SetActive(true);
        LeanTween.scale(_popup.transform.Find("PostStoryPopup").gameObject, new Vector3(0, 0, 0), 0.15f);
    }

    ///<summary>
    /// <c>OnContinue</c> handles continuing in a story level.
    ///</summary>
    public void OnContinue(GameObject lastAlien)
    {
        // Releases the unit's input, unpauses, moves the camera back to the last checkpoint and
        // resumes play.
        _lastUnit = lastAlien;
        _didPopup = false;

        if (_lastUnit != null) 
        {
            _lastUnit.GetComponent<CharControl>().ReleaseInput();
        }

        _pauseHandler.PauseGameTime(false);

        // The camera is found by the name "Main Camera" rather than through Camera.main.
        GameObject.Find("Main Camera").GetComponent<CameraTarget>().ResetCamera(GameManager.Instance.LastCheckpoint);

        // Any continue forfeits the second star when UpdateStars later runs.
        _continues++;
        GameManager.Instance.ContinueAlien();
    }

    ///<summary>
    /// <c>OnRestart</c> handles restarting a story level.
    ///</summary>
    public void OnRestart()
    {
        // Closes the popup before unpausing, then asks the game manager to reload the same
        // campaign level.
        ClosePopup();

        _pauseHandler.PauseGameTime(false);
        
        GameManager.Instance.RestartCampaignLevel();
    }
    
    ///<summary>
    /// <c>OnNextLevel</c> handles moving to the next story level.
    ///</summary>
    public void OnNextLevel()
    {
        // Same order as OnRestart, but advances to the next campaign level.
        ClosePopup();
        _pauseHandler.PauseGameTime(false);

        GameManager.Instance.NextCampaignLevel();
    }

    ///<summary>
    /// <c>OnShare</c> handles the moving of level stats off of the main endgame popup screen.
    ///</summary>
    public void OnShare() {
        // Shows the "Ehdi" and "Links" objects and shifts both popups 120 units to the right while
        // the share screen is captured.
        GameObject ehdi = _popup.transform.Find("Ehdi").gameObject;
        GameObject links = _popup.transform.Find("Links").gameObject;
        ehdi.SetActive(true);
        links.SetActive(true);

        GOMacros.translateLocal(_popup.transform.Find("GameOverPopup").gameObject, 120, 0, 0);
        GOMacros.translateLocal(_popup.transform.Find("PostStoryPopup").gameObject, 120, 0, 0);

        // Saves which buttons were active so the restore below brings back only those.
        bool quitActive = _popup.transform.Find("PostStoryPopup/Quit").gameObject.activeSelf;
        bool restartActive = _popup.transform.Find("PostStoryPopup/Restart").gameObject.activeSelf;
        bool nextActive = _popup.transform.Find("PostStoryPopup/Next").gameObject.activeSelf;
        _popup.transform.Find("PostStoryPopup/Quit").gameObject.SetActive(false);
        _popup.transform.Find("PostStoryPopup/Restart").gameObject.SetActive(false);
        _popup.transform.Find("PostStoryPopup/Next").gameObject.SetActive(false);
        // The buttons are hidden before ShareScreenHandler.OnShare runs, so they are left out of
        // the shared screen.
        _popup.transform.Find("PostStoryPopup").gameObject.GetComponent<ShareScreenHandler> ().OnShare ();

        // After 1 s, restores the buttons, hides the extras and moves both popups back by 120;
        // this call is not attached to this object.
        LeanTween.delayedCall(1.0f, () => {
            _popup.transform.Find("PostStoryPopup/Quit").gameObject.SetActive(quitActive);
            _popup.transform.Find("PostStoryPopup/Restart").gameObject.SetActive(restartActive);
            _popup.transform.Find("PostStoryPopup/Next").gameObject.SetActive(nextActive);
            links.SetActive(false);
            ehdi.SetActive(false);

            GOMacros.translateLocal(_popup.transform.Find("GameOverPopup").gameObject, -120, 0, 0);
            GOMacros.translateLocal(_popup.transform.Find("PostStoryPopup").gameObject, -120, 0, 0);
        });
    }
}
