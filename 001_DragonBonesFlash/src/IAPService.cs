/*
 * Returns IAPManager.Instance through a static Manager property, read again on every access.
 */
using UnityEngine;

public class IAPService {
	public static IAPManager Manager { get{ return IAPManager.Instance; } }
}
