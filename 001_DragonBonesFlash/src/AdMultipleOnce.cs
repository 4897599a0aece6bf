/*
 * Two seconds after start, opens the multiple-ads popup unless DailyManager reports the multi-ads
 * lock is still running or the player is in the first-time experience. Start checks the lock for a
 * reset before scheduling this.
 */
using UnityEngine;

public class AdMultipleOnce : MonoBehaviour {
  
  // Use this for initialization
  void Start () {
    DailyManager.Instance.CheckMultiAdsReset();
    LeanTween.delayedCall(gameObject, 2, showAdPopup);
  }

  private void showAdPopup() {
    Debug.Log("Waiting " + DailyManager.Instance.IsMultiAdsWaiting() + " " + DailyManager.Instance.MultiAdsTimeLeft());
    Debug.Log("FTUE " + AnalyticsManager.FirstTimeUserExp);
    if (!DailyManager.Instance.IsMultiAdsWaiting() && !AnalyticsManager.FirstTimeUserExp  ) {
      GameObject popup = (GameObject) Instantiate(AssetManager.Instance.Load("UI/Popup/PopupMultipleAds"), Vector3.zero, new Quaternion());
      popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
      FeedbackManager.Instance.NotifWarning();
    }
  }
}
