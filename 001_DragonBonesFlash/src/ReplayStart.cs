/*
 * Toggles automatic replay recording and tints the icon red while it is on, white while off; the
 * object deactivates itself in Awake.
 */
using UnityEngine;

public class ReplayStart : MonoBehaviour {

	private UnityEngine.UI.Image _icon;

    void Awake() {
        _icon = GetComponent<UnityEngine.UI.Image> ();
        gameObject.SetActive (false);
    }

	public void DoStart() {
		ReplayManager.Instance.AutoRecording = !ReplayManager.Instance.AutoRecording;
		changeColor ();
	}

	private void changeColor(){
		if (ReplayManager.Instance.AutoRecording) {
            _icon.color = Color.red;
		} else {
            _icon.color = Color.white;
        }
	}
}
