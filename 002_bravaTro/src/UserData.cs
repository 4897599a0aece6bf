/*
 * User record bound from a JSON reply by exact key name.
 */
namespace bravaTro
{
    using UnityEngine;
    using MiniJSON;

    public class UserData : IResponse
    {
	    public int id { get; set; }
	    public string email { get; set; }
	    public string country { get; set; }
    }
}
