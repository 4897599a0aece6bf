/*
 * Opens a link through Unity's Application.OpenURL, typically from a UI event.
 */
using UnityEngine;

public class OpenURLHandler : MonoBehaviour {

	public void BrowserLink (string link) {
		Application.OpenURL(link);
	}
}
