/*
 * Adapts Unity Ads to the AdHandler interface through a lazily created singleton and a static list
 * of five rewarded placements from AppAdsSettings. Initialize starts the SDK where the platform
 * supports it and fills the list. IsReady and Show count the ad as available when any placement
 * reports ready. Show plays the first ready placement and maps the SDK's ShowResult onto
 * AdHandler.Result for the caller's callback.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;
using System.Collections.Generic;


public class AdHandlerUnityAds : AdHandler {
  private static AdHandlerUnityAds _instance = null;
  public static AdHandlerUnityAds Instance {
    get {
      if (_instance == null) {
        _instance = new AdHandlerUnityAds();
      }
      return _instance;
    }
  }

  private string _gameId = null;

  public void Initialize() {
    if (Advertisement.isSupported) {
      _gameId = AppAdsSettings.AndroidIDUnity;
      if (!Advertisement.isInitialized) {
        // The second argument is the test-mode switch, and false turns it off.
        Advertisement.Initialize(_gameId, false);
        Trace.Log("[AdHandler] UNITY ADS INITIALIZED");
      }
      else {
        Trace.Log("[AdHandler]  UNITY ADS ALREADY INITIALIZED");
      }
      
      RewardZones = new List<string>();
      RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity);
      RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity2);
      RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity3);
      RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity4);
      RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity5);
    }
    else {
      Trace.Log("[AdHandler] UNITY ADS NOT SUPPORTED");
    }
  }

  private bool checkForCallbackObject() {
    return true;
  }
  
  public override bool IsReady() {
    // Load refills an empty placement list, so IsReady still has placements to check when
    // Initialize skipped them on an unsupported platform.
    Load();
    bool isReady = false;
    foreach (string zone in RewardZones) {
      isReady = isReady || Advertisement.IsReady(zone);
    }
    return isReady && checkForCallbackObject();
  }
  
  public override void Load() {
    if (RewardZones.Count == 0) {
      RewardZones = new List<string>();
      RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity);
      RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity2);
      RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity3);
      RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity4);
      RewardZones.Add(AppAdsSettings.RewardedZoneIdUnity5);
    }
    foreach (string zone in RewardZones) {
      Advertisement.IsReady(zone);
    }
  }
  
  public override void Reload() {
  }

  public override void Show(int type, Action<AdHandler.Result> callback) {
    // With nothing ready, the callback runs synchronously with FAILED before Show returns.
    if (!IsReady()) {
      if (callback != null) {
        callback(Result.FAILED);
        Trace.Log("[AdHandler] UNITY ADS Failed to Show");
      }
      else {
        Trace.Log("[AdHandler] UNITY ADS Failed to Show Null Callback");
      }
    }
    else {
      // Placements are tried in list order, and only the first ready one is shown. If only the
      // fourth is ready, the fourth plays.
      foreach (string zone in RewardZones) {
        if (Advertisement.IsReady(zone)) {
          Trace.Log("[AdHandler] UNITY ADS Showing " + zone);
          ShowOptions options = new ShowOptions {
            resultCallback = result => {
              if (callback != null) {
                Trace.Log("[AdHandler] UNITY ADS CALLBACK " + result.ToString());
                OnFinishAd(result, callback);
              }
              else {
                Trace.Log("[AdHandler] UNITY ADS NULL CALLBACK " + result.ToString());
              }
            }
          };
          Advertisement.Show(zone, options);
          break;
        }
      }
    }
  }

  public override string Name() {
    return "UnityAds";
  }

  /// <summary>
  /// Static, so all instances share one placement list.
  /// </summary>
  static List<string> RewardZones = new List<string>();

  /// <summary>
  /// Maps Finished to SUCCESS, Skipped to CANCELLED and Failed to FAILED. Any other ShowResult
  /// matches no branch, and the callback is not called.
  /// </summary>
  private void OnFinishAd(ShowResult result, Action<AdHandler.Result> callback) {
    if (callback != null) {
      if (result == ShowResult.Failed) {
        callback(Result.FAILED);
        Trace.Log("[AdHandler] UNITY ADS Failed");
      }
      else if (result == ShowResult.Finished) {
        callback(Result.SUCCESS);
        Trace.Log("[AdHandler] UNITY ADS Success");
      }
      else if (result == ShowResult.Skipped) {
        callback(Result.CANCELLED);
        Trace.Log("[AdHandler] UNITY ADS Cancelled");
      }
    }
    else {
      Trace.Log("[AdHandler] UNITY ADS ERROR, Callback is null");
    }
  }
}
