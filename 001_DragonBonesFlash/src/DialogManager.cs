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
		if ((bool)GameObject.Find("CanvasUI"))
		{
			_pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();
		}
		else
		{
			_pauseHandler = null;
		}
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(AssetManager.Instance.Load("UI/Dialog/Dialog"));
		GameObject gameObject2 = gameObject.transform.Find("Box").Find("Avatar").gameObject;
		GameObject gameObject3 = gameObject.transform.Find("Box").Find("Text").gameObject;
		gameObject2.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite(portrait);
		gameObject3.GetComponent<Text>().text = message;
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		gameObject.transform.SetParent(parent.transform, false);
		if (DialogStack.Count == 0)
		{
			DialogStack.Add(gameObject);
		}
		else
		{
			DialogStack.Add(gameObject);
			gameObject.SetActive(false);
		}
		return gameObject.GetComponent<DialogBoxHandler>();
	}

	public void Unload(GameObject dialog)
	{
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
