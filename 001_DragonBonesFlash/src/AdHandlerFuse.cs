/*
 * Adapts the Fuse SDK to the AdHandler interface through a lazily created singleton that owns a
 * FusePoweredDelegate. Initialize must run before IsReady, Load or Show, since all three use the
 * delegate it creates. Show stores the caller's callback, which the delegate later reaches through
 * OnAdComplete. If no ad is ready, Show fails the callback at once.
 */
using UnityEngine;
using System;

public class AdHandlerFuse : AdHandler {
  private static AdHandlerFuse _instance = null;
  public static AdHandlerFuse Instance {
    get {
      if (_instance == null) {
        _instance = new AdHandlerFuse();
      }
      return _instance;
    }
  }

  public void Initialize() {
    _delegateBehavior = new FusePoweredDelegate();
    _delegateBehavior.Handler = this;
    _delegateBehavior.Initialize();
  }

  public override bool IsReady() {
    return _delegateBehavior.IsReady();
  }

  public override void Load() {
    _delegateBehavior.PreloadAd();
  }

  public override void Reload() {
    Load();
  }

  public override void Show(int type, Action<AdHandler.Result> callback) {
    _adCallback = callback;
    if (!IsReady()) {
      if (_adCallback != null) {
        _adCallback(Result.FAILED);
        Trace.Log("[AdHandler] FusePowered Failed to Show");
      }
    }
    else {
      Trace.Log("[AdHandler] FusePowered Showing");
      _delegateBehavior.ShowAd(type);
    }
  }

  public override string Name() {
    return "FusePowered";
  }

  public void OnAdComplete(Result result) {
    if (_adCallback != null) {
      _adCallback(result);
    }
  }

  private Action<AdHandler.Result> _adCallback = null;
  
  private FusePoweredDelegate _delegateBehavior = null;
  
  /// <summary>
  /// Static flag that the delegate sets once it has started a Fuse session itself.
  /// </summary>
  public static bool DidInitialize = false;
}
