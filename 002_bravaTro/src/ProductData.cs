/*
 * Product record whose property names must match the reply's JSON keys exactly, since ResultParser
 * binds values by name.
 */
namespace bravaTro
{
    using UnityEngine;
    using MiniJSON;

    public class ProductData : IResponse
    {
	    public int id { get; set; }
	    public string name { get; set; }
	    public int type { get; set; }
	    public string description { get; set; }
	    public string sku { get; set; }
	    public double amount { get; set; }
    }
}
