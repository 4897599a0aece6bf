/*
 * Stand-in for Unity IAP's extension namespace: the module a configuration is built from.
 */
namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}
