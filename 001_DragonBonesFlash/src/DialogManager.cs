/*
 * Keeps one lazily created list of dialog objects so that one dialog is visible at a time. The
 * first one created is shown and later ones wait inactive; unloading one reactivates the entry at
 * index 0, which is the oldest still listed. Destroy drops the static instance, so the next
 * Instance access starts with an empty list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DialogManager
{
	private static DialogManager _instance;

	public List<GameObject> DialogStack;

	private GamePauseHandler _pauseHandler = null;

	public DialogManager()
	{
		Trace.Log("NEW DIALOG MANAGER");
	}

	public static DialogManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new DialogManager();
				_instance.init();
			}
			return _instance;
		}
	}

	public void Destroy()
	{
		_instance = null;
	}

	public void init()
	{
		DialogStack = new List<GameObject>();
	}

	public DialogBoxHandler CreateDialog(GameObject parent, string portrait, string message)
	{
		if (GameObject.Find("CanvasUI"))
		{
			_pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();
		}
		else
		{
			_pauseHandler = null;
		}
		GameObject dialog = (GameObject)UnityEngine.Object.Instantiate(AssetManager.Instance.Load("UI/Dialog/Dialog"));
		GameObject avatar = dialog.transform.Find("Box").Find("Avatar").gameObject;
		GameObject textObject = dialog.transform.Find("Box").Find("Text").gameObject;
		avatar.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite(portrait);
		textObject.GetComponent<Text>().text = message;
		dialog.transform.localScale = new Vector3(1f, 1f, 1f);
		// Passing false keeps the local scale set just above instead of adjusting it for the
		// parent.
		dialog.transform.SetParent(parent.transform, false);
		if (DialogStack.Count == 0)
		{
			DialogStack.Add(dialog);
		}
		else
		{
			DialogStack.Add(dialog);
			dialog.SetActive(false);
		}
		return dialog.GetComponent<DialogBoxHandler>();
	}

	public void Unload(GameObject dialog)
	{
		// A dialog not in the list is ignored, and nothing else is activated.
		if (DialogStack.Contains(dialog))
		{
			DialogStack.Remove(dialog);
			if (DialogStack.Count > 0)
			{
				DialogStack[0].SetActive(true);
			}
		}
	}
}
