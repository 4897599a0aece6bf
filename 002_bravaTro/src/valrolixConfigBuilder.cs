/*
 * Holds the publisher ID, product ID and SKU list that valrolix reads when it builds its requests.
 */
using System.Collections.Generic;

namespace bravaTro
{
	public class valrolixConfigBuilder
	{
		public int publisherId;
		public int productId;
		public List<string> skus;
		public valrolixConfigBuilder(int publisherId, int productId)
		{
			skus = new List<string>();
			this.publisherId=publisherId;
			this.productId=productId;
		}

		public void AddSku(string sku)
		{
			// Recreates the list if the public field was set to null.
			if (skus == null) skus = new List<string>();
			skus.Add (sku);
		}
	}
}
