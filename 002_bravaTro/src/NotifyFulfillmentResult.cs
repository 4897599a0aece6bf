/*
 * Pairs the fulfilment result type, whose response is the invoice's ID, with a builder that posts
 * the fulfilment status of an order as raw JSON with a bearer token.
 */
namespace bravaTro
{
    using UnityEngine;
    using MiniJSON;

    public class NotifyFulfillmentResult : GenericResult<InvoiceId>
    {
    }

    public static class NotifyFulfillmentOperation
    {
		public static WWW WWWBuilder(int orderId, PostNotifyFulfillment notifyFulfillment, string accessToken)
		{
			string url = Config.API_BASE + Config.API_ENDPOINT_NOTIFY_FULFILLMENT;
			string valrolixAuthUri = string.Format (
                url,
				orderId);

			return WebRequestBuilder.BuildPostRawJson(valrolixAuthUri, notifyFulfillment.ToJsonString(), accessToken);
		}
    }
}
