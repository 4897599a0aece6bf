/*
 * Routes store purchases through one shared IAPManager that wraps an IAPUnity backend. Initialize
 * builds the backend and hands it the shared instance. The backend reports back through
 * OnInitialized, OnPurchaseSuccess and OnPurchaseFailed, which fire the callbacks saved by the
 * last OnPurchaseClicked. Restores grant content by product id and keep a per-product flag, so
 * story and bundle products are granted only once.
 */
using System;
using UnityEngine;

using UnityEngine.Purchasing;

public class IAPManager
{ 
    private static IAPManager _instance;
    public IAPManager() { Trace.Log("NEW IAP MANAGER"); }
    public static IAPManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new IAPManager();
            }
            return _instance;
        }
    }


    #region Hard Coded IDs
    /// <summary>
    /// RestoreProductAction matches incoming ids against these exact strings; an id not listed here
    /// grants nothing.
    /// </summary>
    public const string CoinPack1 = "package_3000_coins";
    public const string CoinPack2 = "package_12000_coins";
    public const string CoinPack3 = "package_50000_coins";
    public const string StoryPack = "package_story_full";
    public const string Bundle1 = "package_story_full_plus_50000_coins";
    public const string Bundle2 = "package_unlock_story_plus_base_aliens_plus_50000_coins";
    public const string Bundle3 = "package_story_full_plus_upgraded_base_aliens_plus_50000_coins";
    public const string Bundle4 = "package_story_full_plus_upgraded_base_aliens_season_pass_plus_50000_coins";
    #endregion


    #region IAP Properties
    private bool _initialized;
    private Action _successCallback;
    private Action _failCallback;
    #endregion

    #region Services
    private IAPInterface _interface;
    #endregion

    public void Initialize()
    {
        _initialized = false;
        _interface = new IAPUnity();
        // Passes the static _instance rather than this, so Initialize has to be called through
        // Instance.
        _interface.SetManager(_instance);
        _interface.InitializeWithProducts();

    }

    /// <summary>
    /// _initialized stays false until the backend calls this, and HasInitialized reports the flag.
    /// </summary>
    public void OnInitialized()
    {
        _initialized = true;
    }

    public bool HasInitialized()
    {
        return _initialized;
    }

    /// <summary>
    /// Only one callback pair is kept, so a new click replaces the callbacks of any purchase still
    /// pending.
    /// </summary>
    public void OnPurchaseClicked(string productId, Action success, Action fail)
    {
        _successCallback = success;
        _failCallback = fail;

        _interface.PurchaseProduct(productId);
    }

    /// <summary>
    /// Clears only the success callback; the fail callback stays set until the next click or a
    /// failure report.
    /// </summary>
    public void OnPurchaseSuccess(string productId)
    {
        if (_successCallback != null)
            _successCallback();

        _successCallback = null;
    }

    public void OnPurchaseFailed(string productId)
    {
        if (_failCallback != null)
            _failCallback();

        _failCallback = null;
    }

    public void RestoreProducts(Action<bool> callback)
    {
        _interface.RestoreProducts(callback);
    }

    public string GetProductTitle(string id)
    {
        return _interface.GetProductTitle(id);
    }

    public string GetProductDescription(string id)
    {
        return _interface.GetProductDescription(id);
    }

    public string GetProductPrice(string id)
    {
        return _interface.GetProductPrice(id);
    }

    #region RESTORES
    /// <summary>
    /// The restored state is stored under "RESTORED_" + id, and only a stored 1 counts as restored.
    /// </summary>
    public bool GetProductRestored(string id)
    {
        return DataMaskManager.GetDecryptedInt("RESTORED_" + id, 0) == 1;
    }
    public void SetProductRestored(string id, bool isRestored)
    {
        DataMaskManager.SetEncryptedInt("RESTORED_" + id, isRestored == true ? 1 : 0);
    }

    /// <summary>
    /// Returns true only when a known id granted content on this call; an already-flagged id or an
    /// unknown id returns false.
    /// </summary>
    public bool RestoreProductAction(string id)
    {
        Debug.Log("[IAP] Trying to Restore " + id);
        if(GetProductRestored(id))
        {
            Debug.Log("[IAP] Already Restored " + id);
            return false;
        }
        else
        {
            Debug.Log("[IAP] Restoring " + id);
            bool redeem = false;
            switch(id)
            {
                // Coin packs never set the restored flag, so every restore call for them grants
                // coins again. Story and bundle products set it, so a second call returns false.
                case CoinPack1:
                    IAPActions.BuyCoins(3000);
                    redeem = true;
                    Camera.main?.GetComponent<UISceneHandler>()?.UpdateCoins(3000);
                    Debug.Log("[IAP] Redeeming " + id);
                    break;
                case CoinPack2:
                    IAPActions.BuyCoins(12000);
                    redeem = true;
                    Camera.main?.GetComponent<UISceneHandler>()?.UpdateCoins(12000);
                    Debug.Log("[IAP] Redeeming " + id);
                    break;
                case CoinPack3:
                    IAPActions.BuyCoins(50000);
                    redeem = true;
                    Camera.main?.GetComponent<UISceneHandler>()?.UpdateCoins(50000);
                    Debug.Log("[IAP] Redeeming " + id);
                    break;
                case StoryPack:
                    IAPActions.BuyStory();
                    redeem = true;
                    SetProductRestored(id, true);
                    Debug.Log("[IAP] Redeeming " + id);
                    break;
                case Bundle1:
                    IAPActions.BuyStory();
                    IAPActions.BuyCoins(50000);
                    redeem = true;
                    SetProductRestored(id, true);
                    Camera.main?.GetComponent<UISceneHandler>()?.UpdateCoins(50000);
                    Debug.Log("[IAP] Restored " + id);
                    break;
                case Bundle2:
                    IAPActions.BuyBundle2();
                    redeem = true;
                    SetProductRestored(id, true);
                    // UpdateCoins only refreshes the displayed coin count; the actual grant for
                    // these bundles happens inside IAPActions.
                    Camera.main?.GetComponent<UISceneHandler>()?.UpdateCoins(50000);
                    Debug.Log("[IAP] Restored " + id);
                    break;
                case Bundle3:
                    IAPActions.BuyBundle3();
                    redeem = true;
                    SetProductRestored(id, true);
                    Camera.main?.GetComponent<UISceneHandler>()?.UpdateCoins(50000);
                    Debug.Log("[IAP] Restored " + id);
                    break;
                case Bundle4:
                    IAPActions.BuyBundle4();
                    redeem = true;
                    SetProductRestored(id, true);
                    Camera.main?.GetComponent<UISceneHandler>()?.UpdateCoins(50000);
                    Debug.Log("[IAP] Restored " + id);
                    break;
            }
            // The confirmation popup and success haptic appear only when something was granted.
            if(redeem)
            {
                 GameObject notif = (GameObject)UnityEngine.Object.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), new Vector3(0, 0, -40), default(Quaternion));
                notif.name = "PopupRestore";

                notif.transform.SetParent(UnityEngine.GameObject.Find("CanvasTransition").transform, false);
                notif.GetComponent<PopupConfirmHandler>().SetText("Purchase Restored", GetProductTitle(id));

                FeedbackManager.Instance.NotifSuccess();
                return true;
            }
            return false;
           
        }
    }
    #endregion

}
