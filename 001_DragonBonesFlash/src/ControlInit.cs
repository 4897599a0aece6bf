using UnityEngine;

public class ControlInit : MonoBehaviour {

	// Use this for initialization
	void Start()
	{
		if (SaveManager.Instance.FirstPlay())
		{
			GameObject _go = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupControls"), Vector3.zero, new Quaternion());
			_go.name = "PopupControls";
			_go.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			_go.GetComponent<PopupConfirmHandler>().SetCallBacks(doTutorial, null);
			_go.GetComponent<PopupConfirmHandler>().SetCancelOut(false);
		}
	}

	void doTutorial()
	{
		GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition("Tutorial");
	}
}
