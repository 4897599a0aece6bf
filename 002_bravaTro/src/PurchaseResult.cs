/*
 * Pairs the purchase result type, whose response is the new order's ID, with a builder that posts
 * the purchase to the publisher's purchase endpoint as raw JSON with a bearer token.
 */
namespace bravaTro
{
    using UnityEngine;
    using MiniJSON;

    public class PurchaseResult : GenericResult<OrderId>
    {
    }

    public static class PurchaseOperation
    {
		public static WWW WWWBuilder(int publisherId, PostPurchase purchase, string accessToken)
		{
			string url = Config.API_BASE + Config.API_ENDPOINT_PURCHASE;
			string valrolixAuthUri = string.Format (
                url,
				publisherId);

			return WebRequestBuilder.BuildPostRawJson(valrolixAuthUri, purchase.ToJsonString(), accessToken);
		}
    }
}
