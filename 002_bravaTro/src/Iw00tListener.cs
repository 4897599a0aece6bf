/*
 * The caller's side of valrolix: each finished request reaches one of these methods with its
 * parsed result and HTTP status; a purchase also brings the push message that settled it.
 */
namespace bravaTro
{
    public interface Iw00tListener
    {
        void OnProductDataFinished(ProductDataResult result, HttpStatus status);
        void OnPurchaseFinished(PurchaseResult pResult, HttpStatus status, GCMResponse gcmMsg);
        void OnNotifyFulfillmentFinished(NotifyFulfillmentResult result, HttpStatus status);
        void OnPurchasesFinished(PurchasesResult result, HttpStatus status);
        void OnUserDataFinished(UserDataResult result, HttpStatus status);
    }
}
