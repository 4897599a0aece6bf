/*
 * Pairs the purchase-list result type with a builder that fills the purchases endpoint template
 * with the publisher, product and user IDs and sends it as an authorised GET.
 */
namespace bravaTro
{
    using UnityEngine;
    using MiniJSON;

    public class PurchasesResult : GenericListResult<PurchaseInfo>
    {
    }

    public static class PurchasesOperation
    {
		public static WWW WWWBuilder(int publisherId, int productId, int userId, string accessToken)
		{
			string url = Config.API_BASE + Config.API_ENDPOINT_PURCHASES;
			string valrolixAuthUri = string.Format (
                url,
				publisherId, productId, userId);

			return WebRequestBuilder.BuildGet (valrolixAuthUri, accessToken);
		}
    }
}
