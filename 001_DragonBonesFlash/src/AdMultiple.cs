/*
 * Plays a chosen number of rewarded videos back to back through the AppAds component on the same
 * object and pays a reward that grows with the count. DoTryMultipleAds sets the target and shows
 * the spinner. waitForVideoAndPlay waits for a ready video and shows it with nextAd as the
 * callback, and nextAd either starts the next wait or finishes. On completion or on the first
 * failure, the reward is paid from _rewards, a result popup opens, and the popup this component
 * sits on is closed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdMultiple : MonoBehaviour {
  private int _current;
  private int _max;

  /// <summary>
  /// Frames allowed for waiting on a ready video, counted down across every wait this component
  /// makes. When it reaches zero the run fails.
  /// </summary>
  private int _networkTimeout = 1800;

  private GameObject _spinner = null;
  
  private AppAds _adComponent;

  private Dictionary<int, int> _rewards;
  
  // Use this for initialization
  void Start () {
    _current = 0;
    _max = 1;

    _adComponent = gameObject.GetComponent<AppAds>();
    _spinner = gameObject.transform.Find("Spinner").gameObject;

    // Coins per completed count. Only 0, 1, 3 and 5 have entries, so _max must hold one of these
    // when addCoins runs, or the lookup throws.
    _rewards = new Dictionary<int, int>();
    _rewards[0] = 0;
    _rewards[1] = 100;
    _rewards[3] = 400;
    _rewards[5] = 700;
  }

  /// <summary>
  /// adCount is the number of ads to play, and it must be a key of _rewards for the payout to work.
  /// </summary>
  public void DoTryMultipleAds(int adCount) {
    _max = adCount;
    _current = 0;
    startShowAds();
  }

  private void startShowAds() {
    startSpinner();
    StartCoroutine(waitForVideoAndPlay());
  }

  /// <summary>
  /// AppAds calls this after each ad. A success counts the ad and either waits for the next one or
  /// finishes the run; any failure ends the run.
  /// </summary>
  private void nextAd(bool success) {
    if (success) {
      _current++;
      if (_current < _max) {
        StartCoroutine(waitForVideoAndPlay());
      }
      else {
        onAdsSuccess();
      }
    }
    else {
      onAdsFailed();
    }
  }

  private IEnumerator waitForVideoAndPlay() {
    yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();

    Debug.Log("WAITING FOR NEXT VIDEO AD");
    bool adsFailed = false;
    while (!_adComponent.IsVideoReady()) {
      yield return new WaitForEndOfFrame();
      _networkTimeout--;
      if (_networkTimeout == 0) {
        adsFailed = true;
        break;
      }
    }
    if (adsFailed) {
      onAdsFailed();
    }
    else {
      // nextAd is passed as the callback, so the chain continues from each ad's result.
      _adComponent.ShowVideoAd(nextAd, 3);
    }
    Debug.Log("[AdHandler] PLAYING NEXT VIDEO AD");
  }

  private void startSpinner() {
    if (_spinner != null) {
      _spinner.SetActive(true);
    }
  }

  private void endSpinner() {
    if (_spinner != null) {
      _spinner.SetActive(false);
    }
  }

  private void addCoins() {
    Trace.Log("[AdHandler] REWARD SUCCESS");
    SaveManager.Instance.AddCoins(_rewards[_max]);
    AnalyticsManager.Instance.LogSessionCoins(_rewards[_max], 4, GameManager.Instance.GetGameModeLevel());
    Camera.main.GetComponent<UISceneHandler>().UpdateCoins(_rewards[_max]);
  }

  private void onAdsSuccess() {
    endSpinner();
    
    addCoins();
        
    GameObject popup = (GameObject) Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
    popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
    popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_freecoins_title"), LocalizableText.getLocalTextAt("reward_coins1") + _rewards[_max] + LocalizableText.getLocalTextAt("reward_coins2"));
    // Closes the popup this component belongs to, after the result popup has been created.
    gameObject.GetComponent<PopupConfirmHandler>().ClosePopup();

    DailyManager.Instance.ActivateMultiAds();
    DailyManager.Instance.ActivateHalfAds();
    FeedbackManager.Instance.NotifSuccess();
  }

  private void onAdsFailed() {
    endSpinner();
    AnalyticsManager.Instance.LogFailedAds(AnalyticsManager.CatButtonAds + " " + _max, "Unity");

    // Rounds the count of watched ads down to a rewarded tier. For example, 4 of 5 pays the 3-ad
    // reward of 400, 2 of 3 pays 100, and none pays 0.
    if (_current == 0) {
      _max = 0;
    }
    else if (_current >= 5) {
      _max = 5;
    }
    else if (_current >= 3) {
      _max = 3;
    }
    else if (_current >= 1) {
      _max = 1;
    }
    
    addCoins();
    GameObject popup = (GameObject) Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
    popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
    popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_freecoins_title"), LocalizableText.getLocalTextAt("popup_ads_multi_stop") + LocalizableText.getLocalTextAt("reward_coins1") + _rewards[_max] + LocalizableText.getLocalTextAt("reward_coins2"));
    gameObject.GetComponent<PopupConfirmHandler>().ClosePopup();

    // The half-hour lock starts only if at least one ad paid. The multi-ads lock is started only
    // by onAdsSuccess.
    if (_max != 0) {
      DailyManager.Instance.ActivateHalfAds();
    }
    FeedbackManager.Instance.NotifWarning();
  }
	
  // Update is called once per frame
  void Update () {
    
  }
}
