using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Buys the store's products through the billing service and reports each purchase through its
/// events; products are named by iap key, e.g. "coins.small" or "remove.ads".
/// </summary>
[RequireComponent(typeof(Singleton))]
public class PurchasingManager : MonoBehaviour
{
    public StringEvent OnPurchaseInitiated = new StringEvent();
    public StringEvent OnPurchaseSuccess = new StringEvent();
    public ErrorEvent OnPurchaseError = new ErrorEvent();

    public bool IsInitialized { get; private set; }

    public static PurchasingManager get()
    {
        return Singleton.get<PurchasingManager>();
    }

    /// <summary>
    /// Connects to the billing service once; later calls do nothing.
    /// </summary>
    public void InitializePurchasing()
    {
        if (!IsInitialized)
        {
            StandIn.Billing.Store.Initialize(() => IsInitialized = true);
        }
    }

    /// <summary>
    /// Called by the store's buy buttons with the product's iap key.
    /// </summary>
    public void BuyProduct(string iapKey)
    {
        OnPurchaseInitiated.Invoke(iapKey);
        if (!IsInitialized)
        {
            OnPurchaseError.Invoke(iapKey, "not initialised");
            return;
        }
        StandIn.Billing.Store.Purchase(iapKey, OnPurchaseSuccess.Invoke, OnPurchaseError.Invoke);
    }

    /// <summary>
    /// onSuccess receives whether anything was restored; onFailed runs when the restore itself
    /// fails.
    /// </summary>
    public void RestorePurchases(Action<bool> onSuccess, Action onFailed)
    {
        StandIn.Billing.Store.Restore(onSuccess, onFailed);
    }

    [Serializable]
    public class StringEvent : UnityEvent<string> { }

    [Serializable]
    public class ErrorEvent : UnityEvent<string, string> { }
}
