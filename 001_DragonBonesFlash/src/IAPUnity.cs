/*
 * Sells and restores game products through Unity IAP on Google Play and the Mac App Store.
 * InitializeWithProducts registers eight products and starts UnityPurchasing, whose OnInitialized
 * callback stores the controller and extensions and tells _manager the store is ready. Every
 * purchase the store delivers passes through ProcessPurchase, which validates the receipt and then
 * uses the shared _isRestoring flag to report it to _manager either as a restore or as a new
 * purchase. PurchaseProduct and the title, description and price getters all go through
 * _controller, so they need OnInitialized to have run first.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;


public class IAPUnity : IAPInterface, IStoreListener
{
    private ConfigurationBuilder _productBuilder;
    /// <summary>
    /// Set in OnInitialized and null until then, so PurchaseProduct and the product getters throw
    /// if called before the store is ready.
    /// </summary>
    private IStoreController _controller;
    /// <summary>
    /// Set in OnInitialized; RestoreProducts treats null here as a store that is not ready yet.
    /// </summary>
    private IExtensionProvider _extensions;
    /// <summary>
    /// Chooses where ProcessPurchase sends a valid purchase: true goes to RestoreProductAction,
    /// false to OnPurchaseSuccess. It is true during startup and during an Apple restore, and it is
    /// cleared when the player starts a purchase.
    /// </summary>
    private bool _isRestoring = false;

    public override void InitializeWithProducts()
    {
        this._productBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        //Define, Link and Validate Platforms For Products
        this._productBuilder.AddProduct("package_3000_coins", ProductType.Consumable, new IDs()
        {
            {"package_3000_coins", new []{GooglePlay.Name}},
            {"package_3000_coins", new []{MacAppStore.Name}}
        });
        // Each IDs block maps the same store id to both Google Play and the Mac App Store, so the
        // product must carry exactly this id in both store consoles. The three coin packs are
        // consumable and can be bought repeatedly; the five story packages are non-consumable.
        this._productBuilder.AddProduct("package_12000_coins", ProductType.Consumable, new IDs()
        {
            {"package_12000_coins", new []{GooglePlay.Name}},
            {"package_12000_coins", new []{MacAppStore.Name}}
        });
        this._productBuilder.AddProduct("package_50000_coins", ProductType.Consumable, new IDs()
        {
            {"package_50000_coins", new []{GooglePlay.Name}},
            {"package_50000_coins", new []{MacAppStore.Name}}
        });
        this._productBuilder.AddProduct("package_story_full", ProductType.NonConsumable, new IDs()
        {
            {"package_story_full", new []{GooglePlay.Name}},
            {"package_story_full", new []{MacAppStore.Name}}
        });
        this._productBuilder.AddProduct("package_story_full_plus_50000_coins", ProductType.NonConsumable, new IDs()
        {
            {"package_story_full_plus_50000_coins", new []{GooglePlay.Name}},
            {"package_story_full_plus_50000_coins", new []{MacAppStore.Name}}
        });
        this._productBuilder.AddProduct("package_unlock_story_plus_base_aliens_plus_50000_coins", ProductType.NonConsumable, new IDs()
        {
            {"package_unlock_story_plus_base_aliens_plus_50000_coins", new []{GooglePlay.Name}},
            {"package_unlock_story_plus_base_aliens_plus_50000_coins", new []{MacAppStore.Name}}
        });
        this._productBuilder.AddProduct("package_story_full_plus_upgraded_base_aliens_plus_50000_coins", ProductType.NonConsumable, new IDs()
        {
            {"package_story_full_plus_upgraded_base_aliens_plus_50000_coins", new []{GooglePlay.Name}},
            {"package_story_full_plus_upgraded_base_aliens_plus_50000_coins", new []{MacAppStore.Name}}
        });
        this._productBuilder.AddProduct("package_story_full_plus_upgraded_base_aliens_season_pass_plus_50000_coins", ProductType.NonConsumable, new IDs()
        {
            {"package_story_full_plus_upgraded_base_aliens_season_pass_plus_50000_coins", new []{GooglePlay.Name}},
            {"package_story_full_plus_upgraded_base_aliens_season_pass_plus_50000_coins", new []{MacAppStore.Name}}
        });
        // Set before Initialize so any purchases the store delivers while starting up are reported
        // as restores rather than as new purchases.
        this._isRestoring = true;
        UnityPurchasing.Initialize(this, this._productBuilder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this._controller = controller;
        this._extensions = extensions;
        // Called only after both fields are stored, so _manager can safely buy or query products
        // from inside this callback.
        this._manager.OnInitialized();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    public override void PurchaseProduct(string id)
    {
        // Cleared here so the ProcessPurchase call that answers this purchase credits it as new.
        this._isRestoring = false;
        this._controller.InitiatePurchase(id);
    }

    // Process The Check For Fake or Legit Receipt
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        bool validPurchase = true;
        // The validator checks the receipt's signature against the Google Play and Apple tangle
        // data and compares its bundle id with Application.identifier, so a receipt issued to
        // another app fails.
        var validator = new CrossPlatformValidator(
            UnityEngine.Purchasing.Security.GooglePlayTangle.Data(),
            UnityEngine.Purchasing.Security.AppleTangle.Data(),
            Application.identifier);

        try
        {
            // Validate throws IAPSecurityException for a bad receipt, which the catch turns into
            // validPurchase = false; other exception types are not caught here.
            var results = validator.Validate(e.purchasedProduct.receipt);
            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt receipt in results)
            {
                Debug.Log(receipt.productID);
                Debug.Log(receipt.purchaseDate);
                Debug.Log(receipt.transactionID);
            }
        }
        catch (UnityEngine.Purchasing.Security.IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
        }

        if (validPurchase) {
            if(this._isRestoring){
                UnityEngine.Debug.Log("Restore From ProcessPurchase " + e.purchasedProduct.definition.id);
                this._manager.RestoreProductAction(e.purchasedProduct.definition.id);
            } else {
                UnityEngine.Debug.Log("ProcessPurchase " + e.purchasedProduct.definition.id);
                this._manager.OnPurchaseSuccess(e.purchasedProduct.definition.id);
            }
            // Complete tells Unity IAP the transaction is finished, so the store does not deliver
            // it again on a later launch.
            return PurchaseProcessingResult.Complete;
        }else{
            // An invalid receipt is also answered with Complete, so the store closes the
            // transaction and no content is granted.
            return PurchaseProcessingResult.Complete;
        }
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // Only the product id is forwarded; the failure reason p does not reach _manager.
        this._manager.OnPurchaseFailed(i.definition.id);
    }

    public override void RestoreProducts(Action<bool> callback)
    {
        // Restores run only through the Apple extension. When _extensions is still null because
        // initialization has not finished, the callback gets false at once.
        if(this._extensions != null && this._extensions.GetExtension<IAppleExtensions>() != null)
        {
            // Kept true while the restore runs so that ProcessPurchase calls for restored
            // transactions go to RestoreProductAction.
            this._isRestoring = true;
            this._extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
            {
                if (result)
                { 
                    bool restore = false;
                    // Scans every registered product, and the callback gets true if at least one
                    // has a receipt: a receipt only for package_story_full gives true, no receipts
                    // at all give false.
                    foreach (var product in this._controller.products.all)
                    {
                        if (product.hasReceipt)
                        {
                            restore = true|true;
                            UnityEngine.Debug.Log("Restored Receipt of " + product.definition.id);
                        }
                        else
                        {
                            UnityEngine.Debug.Log("No Receipt for " + product.definition.id);
                        }
                    }
                    callback?.Invoke(restore);
                }
                else
                {
                    // Purchasing restore failed
                    callback?.Invoke(false);
                }
                // Runs in both branches after the callback, so later ProcessPurchase calls count
                // as new purchases again.
                this._isRestoring = false;
            });
        }
        else
        {
            // Unity Store Controller not init or restore not supported
            callback?.Invoke(false);
        }
    }

    public override string GetProductTitle(string id)
    {
        // WithID returns null for an id not registered in InitializeWithProducts, so an unknown id
        // makes all three getters throw.
        return this._controller.products.WithID(id).metadata.localizedTitle;
    }

    public override string GetProductDescription(string id)
    {
        return this._controller.products.WithID(id).metadata.localizedDescription;
    }

    public override string GetProductPrice(string id)
    {
        return this._controller.products.WithID(id).metadata.localizedPriceString;
    }
}
