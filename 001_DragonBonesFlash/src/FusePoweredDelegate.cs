/*
 * Manages one continue zone and five daily zones in the Fuse SDK. It preloads each zone and tracks
 * which loads are in progress, so no zone is requested twice. Initialize subscribes to
 * availability responses, fills the zone lists from AppAdsSettings and starts preloading; IsReady
 * repeats the preload pass before answering. ShowAd shows one zone, clears every loading flag and
 * subscribes to the reward and close events for that single showing. The close event then reports
 * success or failure to the owning AdHandlerFuse through Handler, which must be set before any ad
 * closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class FusePoweredDelegate {
  private string _zoneContinue;
  private List<string> _zonesDaily;
  /// <summary>
  /// Per-zone flag that is true from a preload request until an availability response finds the
  /// zone filled or reports a failure, or ShowAd clears it.
  /// </summary>
  private Dictionary<string, bool> _isZonePreloading;

  public void Initialize() {
    Trace.Log("[AdHandler] FusePowered Initialize");
    FuseSDK.AdAvailabilityResponse += FuseSDK_AdAvailabilityResponse;
    _didShow = false;
    _didSucceed = false;

    _zonesDaily = new List<string>();
    _isZonePreloading = new Dictionary<string, bool>();

    _zoneContinue = AppAdsSettings.AndroidContinueZoneIdFuse;
    _zonesDaily.Add(AppAdsSettings.AndroidDailyZoneIdFuse);
    _zonesDaily.Add(AppAdsSettings.AndroidDailyZoneIdFuse2);
    _zonesDaily.Add(AppAdsSettings.AndroidDailyZoneIdFuse3);
    _zonesDaily.Add(AppAdsSettings.AndroidDailyZoneIdFuse4);
    _zonesDaily.Add(AppAdsSettings.AndroidDailyZoneIdFuse5);

    // Every zone needs an entry, because PreloadAd and the response handler index the dictionary
    // directly and a missing key throws KeyNotFoundException.
    _isZonePreloading[_zoneContinue] = false;
    _isZonePreloading[_zonesDaily[0]] = false;
    _isZonePreloading[_zonesDaily[1]] = false;
    _isZonePreloading[_zonesDaily[2]] = false;
    _isZonePreloading[_zonesDaily[3]] = false;
    _isZonePreloading[_zonesDaily[4]] = false;

    PreloadAd();
  }

  public void PreloadAd() {
    Trace.Log("[AdHandler] FusePowered Cache Ads");
    // Starts the session on first use so that preload requests never go out before a session
    // exists.
    if (!AdHandlerFuse.DidInitialize) {
      Trace.Log("Fuse Preloading before Initialization, Force initialize.");
      FuseSDK.StartSession();
      AdHandlerFuse.DidInitialize = true;
    }
    // Requests only zones that are neither filled nor already loading.
    if (!FuseSDK.IsAdAvailableForZoneID(_zoneContinue) && !_isZonePreloading[_zoneContinue]) {
      FuseSDK.PreloadAdForZoneID(_zoneContinue);
      _isZonePreloading[_zoneContinue] = true;
    }
    foreach (string zone in _zonesDaily) {
      if (!FuseSDK.IsAdAvailableForZoneID(zone) && !_isZonePreloading[zone]) {
        FuseSDK.PreloadAdForZoneID(zone);
        _isZonePreloading[zone] = true;
      }
    }
  }

  /// <summary>
  /// The response names no zone, so every zone is checked again and each filled one is marked as no
  /// longer loading; a failure marks every zone so, and the next PreloadAd asks again.
  /// </summary>
  private void FuseSDK_AdAvailabilityResponse(bool available, FuseMisc.FuseError error) {
    if (!available) {
      Trace.Log("[AdHandler] FusePowered Is Not Available " + error.ToString());
      _isZonePreloading[_zoneContinue] = false;
      foreach (string zone in _zonesDaily) {
        _isZonePreloading[zone] = false;
      }
    }
    if (FuseSDK.IsAdAvailableForZoneID(_zoneContinue)) {
      Trace.Log("[AdHandler] FusePowered Is Available " + _zoneContinue);
      _isZonePreloading[_zoneContinue] = false;
    }
    foreach (string zone in _zonesDaily) {
      if (FuseSDK.IsAdAvailableForZoneID(zone)) {
        Trace.Log("[AdHandler] FusePowered Is Available " + zone);
        _isZonePreloading[zone] = false;
      }
    }
  }

  public bool IsReady() {
    PreloadAd();
    bool isReady = false;
    foreach (string zone in _zonesDaily) {
      isReady = isReady || FuseSDK.IsAdAvailableForZoneID(zone);
    }
    // Readiness needs at least one filled daily zone and the continue-zone check together, even
    // when a daily zone is the one that will be shown.
    return FuseSDK.ZoneHasRewarded(_zoneContinue) && isReady;
  }

  public void ShowAd(int type) {
    Dictionary<string, string> options = new Dictionary<string, string> {
      { FuseMisc.Constants.RewardedAdOptionKey_ShowPreRoll, false.ToString() },
      { FuseMisc.Constants.RewardedAdOptionKey_ShowPostRoll, false.ToString() }
    };
    // Type 1 shows the continue zone. Types 2 and 3 show the first filled daily zone in list
    // order; with the first two empty, the third is shown. If none is filled, nothing is shown,
    // yet the callbacks are still attached.
    if (type == 1) {
      FuseSDK.ShowAdForZoneID(_zoneContinue, options);
    }
    else if (type == 2) {
      foreach (string zone in _zonesDaily) {
        if (FuseSDK.IsAdAvailableForZoneID(zone)) {
          FuseSDK.ShowAdForZoneID(zone, options);
          Trace.Log("[AdHandler] FusePowered Showing Zone " + zone);
          break;
        }
      }
    }
    else if (type == 3) {
      foreach (string zone in _zonesDaily) {
        if (FuseSDK.IsAdAvailableForZoneID(zone)) {
          FuseSDK.ShowAdForZoneID(zone, options);
          Trace.Log("[AdHandler] FusePowered Showing Zone " + zone);
          break;
        }
      }
    }
    // Clearing every flag lets the next PreloadAd request fresh ads for any zone that is not
    // filled.
    _isZonePreloading[_zoneContinue] = false;
    _isZonePreloading[_zonesDaily[0]] = false;
    _isZonePreloading[_zonesDaily[1]] = false;
    _isZonePreloading[_zonesDaily[2]] = false;
    _isZonePreloading[_zonesDaily[3]] = false;
    _isZonePreloading[_zonesDaily[4]] = false;
    SetupCallbacks();
  }

  /// <summary>
  /// _didShow marks a showing in progress so AdWillClose can tell it apart from any other close.
  /// Each handler removes itself when it fires, and one left from an earlier showing is removed
  /// before it is added, so each is subscribed once.
  /// </summary>
  public void SetupCallbacks() {
    _didShow = true;
    FuseSDK.RewardedAdCompletedWithObject -= FuseSDK_RewardedAdCompletedWithObject;
    FuseSDK.RewardedAdCompletedWithObject += FuseSDK_RewardedAdCompletedWithObject;
    FuseSDK.AdWillClose -= FuseSDK_AdWillClose;
    FuseSDK.AdWillClose += FuseSDK_AdWillClose;
  }

  private void FuseSDK_RewardedAdCompletedWithObject(FuseMisc.RewardedInfo rewardInfo) {
    _didSucceed = true;
    Trace.Log("[AdHandler] FusePowered Did Reward");
    FuseSDK.RewardedAdCompletedWithObject -= FuseSDK_RewardedAdCompletedWithObject;
  }

  /// <summary>
  /// Reports SUCCESS only if the reward event came before the close. A close without it reports
  /// FAILED, and a close with no showing pending is only logged.
  /// </summary>
  private void FuseSDK_AdWillClose() {
    if (_didShow && _didSucceed) {
      _didShow = false;
      _didSucceed = false;
      Trace.Log("[AdHandler] FusePowered Closing,  Did Reward");
      Handler.OnAdComplete(AdHandler.Result.SUCCESS);
    }
    else if (_didShow && !_didSucceed) {
      _didShow = false;
      _didSucceed = false;
      Trace.Log("[AdHandler] FusePowered Closing, Failed to Complete");
      Handler.OnAdComplete(AdHandler.Result.FAILED);
    }
    else {
      Trace.Log("[AdHandler] FusePowered Failed to Show");
    }
    FuseSDK.AdWillClose -= FuseSDK_AdWillClose;
  }

  public AdHandlerFuse Handler = null;

  private bool _didShow = false;
  private bool _didSucceed = false;
}
