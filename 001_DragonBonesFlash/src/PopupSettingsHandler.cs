/*
 * Moves UI selection to the Sound button when the settings popup starts.
 */
using UnityEngine;

public class PopupSettingsHandler : MonoBehaviour {
    void Start() {

        
		UISelector.Instance.SelectOnPopup(gameObject, gameObject.transform.Find("Image/Horizontal/Sound")?.gameObject);
    }
}
