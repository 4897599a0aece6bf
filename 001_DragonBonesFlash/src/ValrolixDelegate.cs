/*
 * Receives callbacks from the bravaTro.valrolix store and turns them into IAPManager calls.
 * Initialize registers the eight product SKUs and starts valrolix once, and the first product data
 * response then tells the manager that the store is ready. PurchaseOpen runs the pre-purchase
 * coroutine on this component. OnPurchaseFinished then confirms or rejects fulfillment with
 * valrolix before it reports success or failure for the SKU. The remaining callbacks only write to
 * the log.
 */
using System.Collections.Generic;
using UnityEngine;

// Get confidential credentials on
// https://alpha.w00tlet.io/#/gamePlatformAccounts
public class ValrolixDelegate : MonoBehaviour, bravaTro.Iw00tListener
{
    /// <summary>
    /// Set by Initialize. OnProductDataFinished ignores responses until it is set, and the purchase
    /// callbacks call it directly, so Initialize must run before any purchase can finish.
    /// </summary>
    IAPManager _manager;
    /// <summary>
    /// Publisher and application ids that Initialize passes to valrolixConfigBuilder.
    /// </summary>
    int _pubId = 0; // int
    int _appId = 0; // int

    // ex: publisherId = 1;
    // ex: applicationId = 5;

    bool _initialized = false;

    public void Initialize(IAPManager manager)
    {
        UnityEngine.Debug.Log("valrolix Delegate Initialization");
        this._manager = manager;
        // Skips setup when valrolix is already initialized or this delegate has already finished
        // initializing, so a repeated call only replaces _manager.
        if (!bravaTro.valrolix.IsInitialized() && !this._initialized)
        {
            bravaTro.valrolixConfigBuilder builder = new bravaTro.valrolixConfigBuilder(_pubId, _appId);
            // These are the same eight ids that IAPUnity registers, so the manager sees identical
            // product ids from both stores.
            builder.AddSku("package_3000_coins");
            builder.AddSku("package_12000_coins");
            builder.AddSku("package_50000_coins");
            builder.AddSku("package_story_full");
            builder.AddSku("package_story_full_plus_50000_coins");
            builder.AddSku("package_unlock_story_plus_base_aliens_plus_50000_coins");
            builder.AddSku("package_story_full_plus_upgraded_base_aliens_plus_50000_coins");
            builder.AddSku("package_story_full_plus_upgraded_base_aliens_season_pass_plus_50000_coins");
            // The environment is switched before Initialize, so initialization runs against PROD.
            bravaTro.Config.ChangeEnvironment(bravaTro.Environment.PROD);

            bravaTro.valrolix.Initialize(this, builder);
        }
    }

    public void OnProductDataFinished(bravaTro.ProductDataResult result, bravaTro.HttpStatus status)
    {
        if(this._manager != null)
        {
            if (!this._initialized)
            {
                // Set before the manager is called, so a later product data response can never
                // report readiness a second time.
                this._initialized = true;
                UnityEngine.Debug.Log("valrolix Calling _manager.OnInitialized");
                this._manager.OnInitialized();
            }
        }
    }

    public void PurchaseOpen(string sku)
    {
        // Runs as a coroutine on this component, which is why its object is kept alive across
        // scene loads.
        StartCoroutine(bravaTro.valrolix.PrePurchaseCoroutine(sku));
    }

    public void OnPurchaseFinished(bravaTro.PurchaseResult pResult, bravaTro.HttpStatus status, bravaTro.GCMResponse gcmMsg)
    {
        // Only an HTTP 200 response reaches fulfillment. Any other status is only logged, and the
        // manager gets neither success nor failure for that SKU.
        if((int)status.statusCode == 200)
        { 
            if(gcmMsg != null)
            {
                // A GCM status of 200 or 0 counts as success: the order is first confirmed as
                // SUCCESSFUL, and only then is the SKU credited.
                if(gcmMsg.status == 200 || gcmMsg.status == 0)
                {
                    bravaTro.valrolix.NotifyFulfillment(bravaTro.FulfillmentStatus.SUCCESSFUL, gcmMsg.orderid);
                    UnityEngine.Debug.Log("valrolix Purchase Success");
                    _manager.OnPurchaseSuccess(gcmMsg.sku);
                }
                else
                {
                    // The order is marked FAILED so it is not provisioned, and the manager is told
                    // that this SKU failed.
                    bravaTro.valrolix.NotifyFulfillment(bravaTro.FulfillmentStatus.FAILED, gcmMsg.orderid);
                    UnityEngine.Debug.Log("valrolix Purchase Failed, cannot be provisioned");
                    _manager.OnPurchaseFailed(gcmMsg.sku);
                }
            }
            else
            {
                // Without a GCM message, the order id is taken from pResult.response.id instead.
                bravaTro.valrolix.NotifyFulfillment(bravaTro.FulfillmentStatus.FAILED, pResult.response.id);
                UnityEngine.Debug.Log("valrolix Purchase Failed gcmMsg is null");
                _manager.OnPurchaseFailed(gcmMsg.sku);
            }
        }
        else
        {
            UnityEngine.Debug.Log("valrolix Purchase Error " + status.statusCode);
        }
    }

    public void OnNotifyFulfillmentFinished(bravaTro.NotifyFulfillmentResult result, bravaTro.HttpStatus status)
    {
        UnityEngine.Debug.Log("valrolix Notify Fulfillment Finished " + result.response.id + " " + status.statusDescription);
    }

    public void OnPurchasesFinished(bravaTro.PurchasesResult result, bravaTro.HttpStatus status)
    {
        UnityEngine.Debug.Log("valrolix Purchases List");
        // Only logs each purchase; nothing from this list is passed to the manager or restored.
        foreach (bravaTro.PurchaseInfo pi in result.response)
        {
            UnityEngine.Debug.Log(pi.product_id + " " + pi.order_date + " " + pi.amount);
        }
    }

    public void OnUserDataFinished(bravaTro.UserDataResult result, bravaTro.HttpStatus status)
    {
        UnityEngine.Debug.Log("valrolix User Data Finished " + result.response.email + " " + result.response.id);
	}
}
