/*
 * Returns AnalyticsManager.Instance through a static Manager property, read again on every access.
 */
using UnityEngine;

public class AnalyticsService {
	public static AnalyticsManager Manager { get{ return AnalyticsManager.Instance; } }
}
