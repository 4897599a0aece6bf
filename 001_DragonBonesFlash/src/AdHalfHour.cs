/*
 * Drives a video button that pays coins once, then locks for a period kept by DailyManager and
 * shows a countdown until the lock ends. Start asks DailyManager to reset an expired lock and
 * enters the waiting state if one is still running. Update polls AppAds for a ready video on a
 * frame counter, or refreshes the waiting state while locked. A successful watch pays 100 coins,
 * starts the lock and switches the button to waiting. There, a coroutine updates the label once a
 * second and re-enables the button when the time is up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AdHalfHour : MonoBehaviour {
  
  private bool _isWaiting = false;
  private bool _hasNotif = false;
  /// <summary>
  /// One frame countdown serves both branches of Update. DoActivateHalfAds and adWatchSuccess reset
  /// it.
  /// </summary>
  private int _counter = 120;

  // Use this for initialization
  void Start () {
    _hasNotif = false;
    DailyManager.Instance.CheckHalfAdsReset();
    if (DailyManager.Instance.IsHalfAdsWaiting()) {
      setWaitingState();
    }
  }

  private IEnumerator timer() {
    while (DailyManager.Instance.IsHalfAdsWaiting()) {
      TimeSpan span = DailyManager.Instance.HalfAdsTimeLeft();
      if (span.Hours <= 0 && span.Minutes <= 0 && span.Seconds <= 0) {
        // Asks DailyManager to reset the expired lock before the button is re-enabled and polling
        // takes over again.
        DailyManager.Instance.CheckHalfAdsReset();
        
        checkVideoAvailable();
        gameObject.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("main_video");

        gameObject.GetComponent<Button>().interactable = true;
        // setWaitingState destroyed GenericButton, so it is added back here.
        gameObject.AddComponent<GenericButton>();
        yield break;
      }
      else {
        // "D2" pads to two digits, so 3 minutes 7 seconds shows as "03 : 07".
        string time = span.Minutes.ToString("D2") + " : " + span.Seconds.ToString("D2");
        gameObject.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("button_next_ad") + "\n" + time;
        yield return new WaitForSeconds(1);
      }
    }
  }
  
  // Update is called once per frame
  void Update () {
    _counter--;
    if (_counter <= 0 && !_hasNotif && !DailyManager.Instance.IsHalfAdsWaiting()) {
      _counter = 180;
      checkVideoAvailable();
    }
    else if (_counter <= 0 && DailyManager.Instance.IsHalfAdsWaiting()) {
      DailyManager.Instance.CheckHalfAdsReset();
      if (DailyManager.Instance.IsHalfAdsWaiting()) setWaitingState();
      _counter = 7200;
    }
  }

  private void checkVideoAvailable() {
    if (gameObject.GetComponent<AppAds>().IsVideoReady() && !_hasNotif) {
      _hasNotif = true;
      gameObject.GetComponent<NotifIconHandler>().AddIcon();
    }
  }

  /// <summary>
  /// Puts the button into its locked look: not interactable, no GenericButton or EventTrigger, no
  /// icon. The timer coroutine ends this state when the lock runs out.
  /// </summary>
  private void setWaitingState() {
    _hasNotif = false;
    this.gameObject.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("main_video");

    this.gameObject.GetComponent<Button>().interactable = false;
    Destroy(gameObject.GetComponent<GenericButton>());
    Destroy(gameObject.GetComponent<EventTrigger>());

    this.gameObject.GetComponent<NotifIconHandler>().RemoveIcon();

    // One countdown at a time: a refresh replaces the running one.
    StopAllCoroutines();
    StartCoroutine(timer());
  }

  /// <summary>
  /// The ad is shown only if a poll set _hasNotif. Clearing the flag at once means a second tap
  /// before the result arrives gets the no-ads popup rather than another ad.
  /// </summary>
  public void DoActivateHalfAds() {
    if (_hasNotif) {
      this.gameObject.GetComponent<AppAds>().ShowVideoAd(adWatchSuccess, 3);
      gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
      _hasNotif = false;
      _counter = 300;
    }
    else {
      GameObject popup = (GameObject) Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
      popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
      popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_noads_title"), LocalizableText.getLocalTextAt("popup_noads_mes"));
      popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
      AnalyticsManager.Instance.LogFailedAds(AnalyticsManager.CatButtonAds + " " + 0, "Unity");
      FeedbackManager.Instance.NotifWarning();
    }
  }

  /// <summary>
  /// Called by AppAds with the ad result. On success, ActivateHalfAds runs before setWaitingState
  /// so the countdown reads the new lock. On failure the button stays usable and polling resumes
  /// after 300 frames.
  /// </summary>
  private void adWatchSuccess(bool didSucceed) {
    if (didSucceed) {
      Trace.Log("[AdHandler] REWARD SUCCESS");
      SaveManager.Instance.AddCoins(100);
      AnalyticsManager.Instance.LogSessionCoins(100, 4, GameManager.Instance.GetGameModeLevel());
      Camera.main.GetComponent<UISceneHandler>().UpdateCoins(100);
      
      GameObject popup = (GameObject) Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
      popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
      popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_freecoins_title"), LocalizableText.getLocalTextAt("popup_ads_half"));
      popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);

      DailyManager.Instance.ActivateHalfAds();
      setWaitingState();

      FeedbackManager.Instance.NotifSuccess();
    }
    else {
      Trace.Log("[AdHandler] REWARD FAILED");
    }
    gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
    _hasNotif = false;
    _counter = 300;
  }
}
