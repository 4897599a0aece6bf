/*
 * Handles the first-run control choice popup. Each choice saves a gamepad setting (the given pad
 * size for keys, 0 for touch) and logs analytics. It then closes through the PopupConfirmHandler
 * on the same object, so that handler's confirm callback fires.
 */
using UnityEngine;

public class PopupControlsHandler : MonoBehaviour
{
    private void Start() {
        // Focus starts on "Image/Small"; if that child is missing, null is passed.
        UISelector.Instance.SelectOnPopup(gameObject, gameObject.transform.Find("Image/Small")?.gameObject);
    }

	public void UseKeys (int padSize) {
		SaveManager.Instance.SetGamepad(padSize);
		AnalyticsManager.Instance.LogFTUEGeneric("Control Choice", "Gamepad");
		AnalyticsManager.Instance.LogButtonEvent("Gamepad");
		close();
	}

	public void UseTouch () {
		SaveManager.Instance.SetGamepad(0);
		AnalyticsManager.Instance.LogFTUEGeneric("Control Choice", "Swipe");
		AnalyticsManager.Instance.LogButtonEvent("Swipe");
		close();
	}

	private void close () {
		// OnConfirm starts the confirm close, and ClosePopup then starts a cancel close on the
		// same panel, so both tweens are scheduled.
		gameObject.GetComponent<PopupConfirmHandler>().OnConfirm();
		gameObject.GetComponent<PopupConfirmHandler>().ClosePopup();
        UISelector.Instance.ReselectOnClose(gameObject);
	}
}
