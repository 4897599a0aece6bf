/*
 * Runs a generic confirm/cancel popup. Awake finds the child objects. Start scales the "Image"
 * panel up and gives UI selection focus to "Ok". Confirm and cancel both shrink the panel, run the
 * matching callback once the tween completes, and then destroy the popup. SetCallBacks and SetText
 * are meant to be called right after instantiation, before the popup is used.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupConfirmHandler : MonoBehaviour {

	public bool CancelOut = true;

	private GameObject _image;
	private GameObject _title;
    private GameObject _message;
    private GameObject _dim;
    private Action _confirmCallback;
    private Action _cancelCallback;

	void Awake () {
		// The null-conditional Find calls leave a field null when that child is absent.
		_image = gameObject.transform.Find("Image")?.gameObject;
		_dim = gameObject.transform.Find("Dim")?.gameObject;
		_title = _image.transform.Find("Title")?.gameObject;
        _message = _image.transform.Find("Text")?.gameObject;
        _confirmCallback = null;
		_cancelCallback = null;
	}

	void Start () {

		OpenPopup();

		// Focus goes to the "Ok" button only when the panel has one.
		if (_image.transform.Find("Ok")) {
			UISelector.Instance.SelectOnPopup(gameObject, _image.transform.Find("Ok").gameObject);
		}
	}

	// Update is called once per frame
	void Update () {

	}

    public void OpenPopup () {
        _image.SetScale(0f, 0f, 0f);
        LeanTween.scale(_image, new Vector3(1f, 1f, 1f), 0.15f);
    }

    /// <summary>
    /// Closing counts as cancelling: the cancel callback runs after the 0.15 s shrink, just before
    /// the object is destroyed. Focus is handed back right away rather than after the tween.
    /// </summary>
    public void ClosePopup () {
        LeanTween.scale(_image, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete(() => {
			if (_cancelCallback != null) { _cancelCallback(); }
			Destroy(gameObject);
        });
        UISelector.Instance.ReselectOnClose(gameObject);
    }

	public void OnCancel () {
		ClosePopup();
	}

	/// <summary>
	/// Mirrors ClosePopup but runs the confirm callback instead of the cancel one.
	/// </summary>
	public void OnConfirm () {
        LeanTween.scale(_image, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete(() => {
            if (_confirmCallback != null) { _confirmCallback(); }
            Destroy(gameObject);
        });
        UISelector.Instance.ReselectOnClose(gameObject);
	}

	public void SetText (string title, string message) {
		_title.GetComponent<Text>().text = title;
		_message.GetComponent<Text>().text = message;
	}

    /// <summary>
    /// The callbacks are read only when the close tween completes, so either may be null, and
    /// setting them any time before then takes effect.
    /// </summary>
    public void SetCallBacks(Action actionConfirm, Action actionCancel)
    {
		_confirmCallback = actionConfirm;
		_cancelCallback = actionCancel;
	}

    /// <summary>
    /// Enables or disables the Button on the "Dim" backdrop object.
    /// </summary>
    public void SetCancelOut (bool enabled) {
        CancelOut = enabled;
        _dim.GetComponent<Button>().enabled = enabled;
    }
}
