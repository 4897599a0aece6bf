/*
 * Polls the AppAds component on the same object for a ready video and shows a notification icon
 * once one is available. A tap then opens the multiple-ads popup, or a no-ads notice when no video
 * was found. Update drives the polling from a frame counter. _hasNotif stops both the polling and
 * a second icon until a tap clears it.
 */
using UnityEngine;

public class AdButtonHandler : MonoBehaviour {

  private bool _hasNotif = false;
  /// <summary>
  /// Frames left before the next availability check. Update takes one off per frame and sets it
  /// back to 60 after each check.
  /// </summary>
  private int _counter = 60;
  
  // Use this for initialization
  void Start () {
    checkVideoAvailable();
  }
  
  // Update is called once per frame
  void Update () {
    _counter--;
    // While the icon is shown, no check runs and the counter keeps falling below zero. It only
    // restarts when OnWatch clears _hasNotif and sets the counter again.
    if (_counter <= 0 && !_hasNotif) {
      _counter = 60;
      checkVideoAvailable();
    }
  }

  private void checkVideoAvailable() {
    if (gameObject.GetComponent<AppAds>().IsVideoReady() && !_hasNotif) {
      _hasNotif = true;
      gameObject.GetComponent<NotifIconHandler>().AddIcon();
    }
  }
  
  /// <summary>
  /// Only a poll that found a video opens the ad popup. The flag and icon are cleared at once, and
  /// the 600-frame delay keeps the icon from coming straight back after the tap.
  /// </summary>
  public void OnWatch() {
    if (_hasNotif) {
      GameObject popup = (GameObject) Instantiate(AssetManager.Instance.Load("UI/Popup/PopupMultipleAds"), Vector3.zero, new Quaternion());
      popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);

      gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
      _hasNotif = false;
      _counter = 600;
      FeedbackManager.Instance.NotifWarning();
    }
    else {
      GameObject popup = (GameObject) Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
      popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
      popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_noads_title"), LocalizableText.getLocalTextAt("popup_noads_mes"));
      popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
      FeedbackManager.Instance.NotifWarning();
    }
  }

  /// <summary>
  /// On success this pays 100 coins and offers OnWatch as the confirm callback so the player can go
  /// again. On either result it clears the icon and waits 3600 frames before polling again.
  /// </summary>
  private void adWatchSuccess(bool didSucceed) {
    if (didSucceed) {
      Trace.Log("[AdHandler] REWARD SUCCESS");
      SaveManager.Instance.AddCoins(100);
      AnalyticsManager.Instance.LogSessionCoins(100, 3, GameManager.Instance.GetGameModeLevel());
      Camera.main.GetComponent<UISceneHandler>().UpdateCoins(100);
      
      GameObject popup = (GameObject) Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, new Quaternion());
      popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
      popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_freecoins_title"), LocalizableText.getLocalTextAt("popup_freecoins_mes"));
      popup.GetComponent<PopupConfirmHandler>().SetCallBacks(OnWatch, null);
      FeedbackManager.Instance.NotifSuccess();
    }
    else {
      Trace.Log("[AdHandler] REWARD FAILED");
    }
    gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
    _hasNotif = false;
    _counter = 3600;
  }

  private void destroyDelegates() {
  }
}
