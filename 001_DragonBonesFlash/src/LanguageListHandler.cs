/*
 * Binds a UI Dropdown to the game's language setting. Start selects the entry for the current
 * language, and DoChangeLanguage stores the chosen language and reloads the active scene so every
 * text is rebuilt. Update forces the open dropdown list's canvas to override sorting, and
 * OnDestroy removes a leftover Blocker under the root canvas.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using UnityEngine.SceneManagement;

public class LanguageListHandler : MonoBehaviour {
	private bool _initialized;

	// Use this for initialization
	void Start () {
		// Assigning Dropdown.value can fire the dropdown's change event; if DoChangeLanguage is
		// wired to it, the false flag makes that call return early instead of reloading the scene.
		_initialized = false;
		// The dropdown order must match LocalizableText.Languages, since its index is used in both
		// directions.
		this.gameObject.GetComponent<Dropdown>().value = LocalizableText.Languages.IndexOf (LocalizableText.getCurrentLanguage());
		_initialized = true;
	}
	
	// Update is called once per frame
	void Update () {
		// The "Dropdown List" child exists only while the list is open, so this looks for it every
		// frame.
		if (this.gameObject.transform.Find ("Dropdown List") && this.gameObject.transform.Find ("Dropdown List").GetComponent<Canvas> ()) {
			this.gameObject.transform.Find ("Dropdown List").GetComponent<Canvas>().overrideSorting = true;
		}
	}

	public void DoChangeLanguage() {
		if (!_initialized) {
			return;
		}

		LocalizableText.setCurrentLanguage (LocalizableText.Languages[this.gameObject.GetComponent<Dropdown>().value]);

		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	void OnDestroy() {
		// Destroy blocker if hanging around
		Canvas[] canvas = this.gameObject.GetComponentsInParent<Canvas>();
		foreach (Canvas c in canvas) {
			// Only root canvases are searched for the Blocker.
			if (c.isRootCanvas) {
				if(c.transform.Find("Blocker") != null) {
					Destroy(c.transform.Find("Blocker").gameObject);
				}
			}
		}
	}
}
