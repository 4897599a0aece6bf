/*
 * Push payment record; title and message are the texts ResultParser adds for each status.
 */
namespace bravaTro
{
    using UnityEngine;
    using MiniJSON;

    public class GCMResponse : IResponse
    {
	    public int orderid {get; set; }
	    public int status {get; set; }
	    public string sku {get; set; }
		public string title {get; set; }
		public string message {get; set; }
    }
}
