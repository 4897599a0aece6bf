/*
 * Controls button in settings: shows an icon chosen from the saved gamepad flag and opens the
 * controls popup on tap. updateControlIcon is passed as that popup's confirm callback, so a choice
 * there refreshes the icon.
 */
using UnityEngine;

public class SettingsControls : MonoBehaviour {

	// Use this for initialization
	UnityEngine.UI.Image _controlImage;

	void Start () {
		_controlImage = gameObject.transform.Find ("Image").GetComponent<UnityEngine.UI.Image> ();
		updateControlIcon ();
	}

	public void DoToggleControls() {
		GameObject popup = (GameObject)Instantiate (AssetManager.Instance.Load ("UI/Popup/PopupControls"), Vector3.zero, new Quaternion ());
		popup.transform.SetParent (GameObject.Find ("CanvasTransition").transform, false);
		popup.GetComponent<PopupConfirmHandler> ().SetCallBacks (updateControlIcon, null);
	}

	void updateControlIcon() {
		// A true gamepad flag selects the on-screen icon, false the touch-screen one.
		if (SaveManager.Instance.GetGamepad ()) {
			_controlImage.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/img_on_screen");
		} else {
			_controlImage.sprite = AssetManager.Instance.LoadSprite ("UI/Version6/img_touch_screen");
		}
	}
}
