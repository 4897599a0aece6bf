/*
 * Implements IAPInterface for the valrolix store by forwarding every call to one shared
 * ValrolixDelegate component that InitObject creates on demand. Initialization is handed to the
 * delegate after a short delay, and product details are looked up by SKU through
 * bravaTro.valrolix.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class IAPW00t : IAPInterface
{
    static GameObject _valrolixObject = null;
    static ValrolixDelegate _delegate = null;

    public static void InitObject()
    {
        // The object is static and shared, so a repeat call keeps the existing delegate instead of
        // creating a second one.
        if (_valrolixObject != null)
            return;

        _valrolixObject = new GameObject("ValrolixDelegate");
        // Keeps the object alive across scene loads, so purchase coroutines started on the
        // delegate are not stopped by a scene change.
        UnityEngine.Object.DontDestroyOnLoad(_valrolixObject);
        _delegate = _valrolixObject.AddComponent<ValrolixDelegate>();
    }

    public override void InitializeWithProducts()
    {
        UnityEngine.Debug.Log("valrolix Initialization");
        InitObject();

        // The delegate's Initialize runs 0.016 s later, about one frame at 60 fps, and the call is
        // tied to _valrolixObject.
        LeanTween.delayedCall(_valrolixObject, 0.016f, () =>
        {
            _delegate.Initialize(this._manager);
        });
    }

    public override void PurchaseProduct(string id)
    {
        _delegate.PurchaseOpen(id);
    }

    public override void RestoreProducts(Action<bool> callback)
    {

    }

    public override string GetProductTitle(string id)
    {
        UnityEngine.Debug.Log("valrolix Find Title " + id);
        return bravaTro.valrolix.FindProductBySku(id).name;
    }

    public override string GetProductDescription(string id)
    {
        UnityEngine.Debug.Log("valrolix Find Desc " + id);
        return bravaTro.valrolix.FindProductBySku(id).description;
    }

    public override string GetProductPrice(string id)
    {
        UnityEngine.Debug.Log("valrolix Find Price " + id);
        // The N format adds group separators and two decimals in the current culture, so an amount
        // of 1499.5 shows as ₱1,499.50 under en-US.
        return "₱" + bravaTro.valrolix.FindProductBySku(id).amount.ToString("N");
    }
}
