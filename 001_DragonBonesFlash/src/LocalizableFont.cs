using UnityEngine;
using UnityEngine.UI;

public class LocalizableFont : MonoBehaviour {
	// Use this for initialization
	void Start () {
		LocalizableText.localizeFont (this.gameObject);
	}

	// Update is called once per frame
	void Update () {
	}
}
