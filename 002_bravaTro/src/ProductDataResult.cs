/*
 * Pairs the catalogue result type with a builder that posts the SKU list to the product-data
 * endpoint of a publisher's product as raw JSON with a bearer token.
 */
namespace bravaTro
{
    using UnityEngine;
    using MiniJSON;

    public class ProductDataResult : GenericListResult<ProductData>
    {
    }

    public static class ProductDataOperation
    {
		public static WWW WWWBuilder(int publisherId, int productId, PostProductData productData, string accessToken)
		{
			string url = Config.API_BASE + Config.API_ENDPOINT_PRODUCT_DATA;
			string valrolixAuthUri = string.Format (
                url,
				publisherId, productId);

			return WebRequestBuilder.BuildPostRawJson(valrolixAuthUri, productData.ToJsonString(), accessToken);
		}
    }
}
