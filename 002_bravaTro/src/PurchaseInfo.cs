/*
 * Purchase record; the snake_case names must match JSON keys exactly for binding, and order_date
 * stays an unparsed string.
 */
namespace bravaTro
{
    using UnityEngine;
    using MiniJSON;

    public class PurchaseInfo : IResponse
    {
        public int order_id { get; set; }
        public string order_date { get; set; }
        public int order_item_id { get; set; }
        public int product_id { get; set; }
        public double amount { get; set; }
    }
}
