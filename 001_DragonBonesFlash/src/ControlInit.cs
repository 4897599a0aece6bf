/*
 * On a first play, shows the controls popup on the transition canvas; confirming it runs
 * doTutorial, which loads the Tutorial scene through the main camera's scene handler.
 */
using UnityEngine;

public class ControlInit : MonoBehaviour {

	// Use this for initialization
	void Start()
	{
		if (SaveManager.Instance.FirstPlay())
		{
			GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupControls"), Vector3.zero, new Quaternion());
			popup.name = "PopupControls";
			popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			popup.GetComponent<PopupConfirmHandler>().SetCallBacks(doTutorial, null);
			popup.GetComponent<PopupConfirmHandler>().SetCancelOut(false);
		}
	}

	void doTutorial()
	{
		GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition("Tutorial");
	}
}
