/*
 * Base for store backends: each virtual is empty, and the three getters return the text "null"
 * rather than a null reference until a subclass overrides them; SetManager keeps the owning
 * IAPManager.
 */
using System;
using UnityEngine;

public class IAPInterface{

	protected 	IAPManager 						_manager;

	public void SetManager(IAPManager manager)
	{
		_manager = manager;
	}

	public virtual void InitializeWithProducts() 
	{
	}

	public virtual void PurchaseProduct(string id)
	{
	}

    public virtual void RestoreProducts(Action<bool> callback)
    {
    }

    public virtual string GetProductTitle(string id)
    {
        return "null";
    }

    public virtual string GetProductDescription(string id)
    {
        return "null";
    }

    public virtual string GetProductPrice(string id)
    {
        return "null";
    }
}
