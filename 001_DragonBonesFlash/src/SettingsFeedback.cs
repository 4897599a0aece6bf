/*
 * Haptic feedback toggle: flips it through FeedbackManager, then reads SaveManager.HapticFeedback
 * to pick the on or off icon.
 */
using UnityEngine;

public class SettingsFeedback : MonoBehaviour {

	// Use this for initialization
	UnityEngine.UI.Image _feedbackImage;
	
	void Start () {
		_feedbackImage = gameObject.transform.Find ("Image").GetComponent<UnityEngine.UI.Image> ();
		updateIcon ();
	}

	public void DoToggleFeedback() {
		FeedbackManager.Instance.ToggleFeedback ();
		updateIcon ();
	}

	void updateIcon() {
		if (SaveManager.Instance.HapticFeedback) {
			_feedbackImage.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/img_feedback_on");
		} else {
			_feedbackImage.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/img_feedback_off");
		}
	}
}
