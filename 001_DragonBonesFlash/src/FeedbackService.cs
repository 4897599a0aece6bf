/*
 * Returns FeedbackManager.Instance through a static Manager property, read again on every access.
 */
using UnityEngine;

public class FeedbackService {
	public static FeedbackManager Manager { get{ return FeedbackManager.Instance; } }
}
