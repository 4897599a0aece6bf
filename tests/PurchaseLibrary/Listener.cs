// Test helper: an Iw00tListener that keeps what each callback was given.
using bravaTro;

public class Listener : Iw00tListener
{
    public ProductDataResult ProductData;
    public PurchaseResult Purchase;
    public HttpStatus PurchaseStatus;
    public GCMResponse PurchaseMessage;
    public NotifyFulfillmentResult Fulfillment;
    public PurchasesResult Purchases;
    public UserDataResult UserData;
    /// <summary>
    /// Counts every OnPurchasesFinished call; each other field keeps only the value from the latest
    /// call of its callback.
    /// </summary>
    public int PurchasesCalls;

    /// <summary>
    /// The status is dropped here; for every callback except the purchase one, tests read only the
    /// result.
    /// </summary>
    public void OnProductDataFinished(ProductDataResult result, HttpStatus status) { ProductData = result; }

    /// <summary>
    /// Keeps status and push message too, because purchase tests check the HTTP status and the
    /// message's fields separately.
    /// </summary>
    public void OnPurchaseFinished(PurchaseResult pResult, HttpStatus status, GCMResponse gcmMsg)
    {
        Purchase = pResult;
        PurchaseStatus = status;
        PurchaseMessage = gcmMsg;
    }

    public void OnNotifyFulfillmentFinished(NotifyFulfillmentResult result, HttpStatus status) { Fulfillment = result; }

    public void OnPurchasesFinished(PurchasesResult result, HttpStatus status) { Purchases = result; PurchasesCalls++; }

    public void OnUserDataFinished(UserDataResult result, HttpStatus status) { UserData = result; }
}
