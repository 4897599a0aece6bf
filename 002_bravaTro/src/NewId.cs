/*
 * Typed ID records that share one integer id, so each kind can be its own result type while
 * parsing stays the same.
 */
namespace bravaTro
{
    using UnityEngine;
    using MiniJSON;

    public abstract class NewId : IResponse
    {
	    public int id { get; set; }
    }

    public class InvoiceId : NewId
    {
    }

    public class OrderId : NewId
    {
    }

    public class SubscribeId : NewId
    {
    }
}
