/*
 * Returns DailyManager.Instance through a static Manager property, read again on every access.
 */
using UnityEngine;

public class DailyService {
	public static DailyManager Manager { get{ return DailyManager.Instance; } }
}
