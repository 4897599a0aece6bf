/*
 * Returns ReplayManager.Instance through a static Manager property, read again on every access.
 */
using UnityEngine;

public class ReplayService {
	public static ReplayManager Manager { get{ return ReplayManager.Instance; } }
}
