/*
 * Shows a what's-new popup for the running app version. It builds PopupNotif under
 * CanvasTransition, enlarges its content panel to 640x510 and left-aligns the text. The title is a
 * localized heading plus Application.version and the body is a fixed change list. Both confirm and
 * cancel callbacks are the empty close, and SetCancelOut(false) is passed to the handler.
 */
using UnityEngine;
using UnityEngine.UI;


using UnityEngine.EventSystems;

public class WhatsNew : MonoBehaviour
{
	// Use this for initialization
	void Awake ()
	{
        
	}

    void close()
    {

    }

	// Use this for initialization
	void Start ()
    {
	
	}

    public void Popup()
    {
        GameObject popup = Instantiate((GameObject)AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, default(Quaternion));
		popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		
		GameObject content = popup.transform.Find("Image").gameObject;
		
		content.GetComponent<RectTransform>().sizeDelta = new Vector2(640, 510);
		
		content.transform.Find("Text").gameObject.GetComponent<Text>().alignment = TextAnchor.MiddleLeft;
		
		string changes = "- Updated with the free Alien, Raz.\n- Updated Survival Mode with 3 new maps.\n- Multiple UI fixes.";
		
		popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("main_whatsnew") + ": " + Application.version + "?",changes);
		popup.GetComponent<PopupConfirmHandler>().SetCallBacks(close, close); 
		popup.GetComponent<PopupConfirmHandler>().SetCancelOut(false);

		// Best-fit limits let long change lists shrink from 24 down to size 2 to fit the panel.
		popup.transform.Find("Image/Text").GetComponent<Text>().fontSize = 24;
		popup.transform.Find("Image/Text").GetComponent<Text>().resizeTextMinSize = 2;
	   popup.transform.Find("Image/Text").GetComponent<Text>().resizeTextMaxSize = 24;
    }

}
