/*
 * Toggles the saved TouchPressure flag and labels it "3D Touch On" or "3D Touch Off". Awake
 * deactivates the object, so Start does not run and the label stays unset until the object is
 * activated.
 */
using UnityEngine;

public class SettingsTouchPressure : MonoBehaviour {

	// Use this for initialization
	UnityEngine.UI.Text _text;
	
    void Awake () {
        // Disables 3D Touch menu
        gameObject.SetActive (false);
	}

    void Start () {
		_text = gameObject.transform.Find ("Text").GetComponent<UnityEngine.UI.Text> ();
		updateTouchIcon ();
	}

	public void DoToggleTouch() {
		SaveManager.Instance.TouchPressure = !SaveManager.Instance.TouchPressure;
		updateTouchIcon ();
	}

	void updateTouchIcon() {
		if (SaveManager.Instance.TouchPressure) {
			_text.text = "3D Touch On";
		} else {
			_text.text = "3D Touch Off";
		}
	}
}
