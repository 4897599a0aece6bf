using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DialogBoxHandler : MonoBehaviour
{
	private GameObject _textObject;

	private GameObject _box;

	private List<string> _allText;

	private int _currentText;

	private Action _callback = null;

	private void Awake()
	{
	}

	private void Start()
	{
		_box = base.gameObject.transform.Find("Box").gameObject;
		_allText = new List<string>();
		_textObject = _box.transform.Find("Text").gameObject;
		splitText(35, 3);
		if (_allText[0].Length > 3)
		{
			_textObject.GetComponent<Text>().text = _allText[0];
		}
		OpenPopup();
		GameObject arrow = base.gameObject.transform.Find("Box").Find("Arrow").gameObject;
		Action up = delegate
		{
		};
		Action down = delegate
		{
		};
		up = delegate
		{
			LeanTween.move(arrow.GetComponent<RectTransform>(), new Vector3(-35f, 30f, 0f), 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(down);
		};
		down = delegate
		{
			LeanTween.move(arrow.GetComponent<RectTransform>(), new Vector3(-35f, 35f, 0f), 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(up);
		};
		up();
	}

	private void Update()
	{
	}

	public void AddCallback(Action cb)
	{
		_callback = cb;
	}

	private void splitText(int chars, int lines)
	{
		string text = " ";
		if (LocalizableText.getCurrentLanguage() == SystemLanguage.ChineseSimplified.ToString())
		{
			text = "，";
		}
		int num = chars;
		int num2 = lines;
		List<string> list = new List<string>(_textObject.GetComponent<Text>().text.Split(new string[1] { text }, StringSplitOptions.RemoveEmptyEntries));
		List<string> list2 = new List<string>();
		string text2 = "";
		while (list.Count > 0)
		{
			string text3 = "";
			while (list.Count > 0 && (text3.Length == 0 || text3.Length + list[0].Length < num))
			{
				text3 = ((text3.Length <= 0) ? list[0] : (text3 + text + list[0]));
				list.RemoveAt(0);
			}
			list2.Add(text3);
			if (list2.Count != num2)
			{
				continue;
			}
			text2 = "";
			for (int i = 0; i < num2; i++)
			{
				text2 += list2[i];
				if (i < num2 - 1)
				{
					text2 += "\n";
				}
			}
			list2.Clear();
			list2.TrimExcess();
			Trace.Log(text2);
			_allText.Add(text2);
		}
		if (list2.Count > 0)
		{
			text2 = "";
			for (int j = 0; j < list2.Count; j++)
			{
				text2 += list2[j];
				if (j < num2 - 1)
				{
					text2 += "\n";
				}
			}
			list2.Clear();
			list2.TrimExcess();
			_allText.Add(text2);
		}
		_currentText = 0;
	}

	public void OpenPopup()
	{
		UISelector.Instance.Select(_box);
		GOMacros.SetScale(_box, 0f, 0f, 0f);
		LeanTween.scale(_box, new Vector3(1f, 1f, 1f), 0.15f);
	}

	public void ClosePopup()
	{
		LeanTween.scale(_box, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete(delegate
		{
			if (_callback != null)
			{
				_callback();
			}
			DialogManager.Instance.Unload(base.gameObject);
			UnityEngine.Object.Destroy(base.gameObject);
		});
	}

	public void AdvanceText()
	{
		_currentText++;
		if (_currentText < _allText.Count)
		{
			_textObject.GetComponent<Text>().text = _allText[_currentText];
		}
		else
		{
			ClosePopup();
		}
	}
}
