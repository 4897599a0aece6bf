/*
 * Record holding the device string for push sign-up results.
 */
namespace bravaTro
{
    using UnityEngine;
    using MiniJSON;

    public class GCMInfo : IResponse
    {
	    public string device { get; set; }
    }
}
