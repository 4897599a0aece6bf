/*
 * Shows a dialog box whose message, already placed in the Text child before Start runs, is cut
 * into pages of at most three lines and shown one page per AdvanceText call. Opening scales the
 * box up from zero while an arrow bobs in a loop. After the last page the box scales down, runs
 * the optional callback, leaves DialogManager's list and destroys itself.
 */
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
		// Must follow the _textObject lookup, since splitText reads the message from that Text
		// component.
		splitText(35, 3);
		if (_allText[0].Length > 3)
		{
			_textObject.GetComponent<Text>().text = _allText[0];
		}
		OpenPopup();
		GameObject arrow = base.gameObject.transform.Find("Box").Find("Arrow").gameObject;
		// Both delegates start empty so each can be captured by the other's lambda; the closures
		// see the later assignments, so up and down call each other on completion and the arrow
		// moves between y 30 and y 35 without end.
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

	/// <summary>
	/// Replaces any earlier callback; only one is kept.
	/// </summary>
	public void AddCallback(Action cb)
	{
		_callback = cb;
	}

	private void splitText(int chars, int lines)
	{
		string separator = " ";
		if (LocalizableText.getCurrentLanguage() == SystemLanguage.ChineseSimplified.ToString())
		{
			separator = "，";
		}
		List<string> words = new List<string>(_textObject.GetComponent<Text>().text.Split(new string[1] { separator }, StringSplitOptions.RemoveEmptyEntries));
		List<string> pageLines = new List<string>();
		string page = "";
		while (words.Count > 0)
		{
			string line = "";
			// A word joins the line while line length plus word length stays under chars; the
			// separator is not counted, and an empty line always takes the next word. With chars
			// 35, a 30-character line takes a 4-character word (34 < 35) and becomes 35 long,
			// while a 40-character word sits alone on its own line.
			while (words.Count > 0 && (line.Length == 0 || line.Length + words[0].Length < chars))
			{
				line = ((line.Length <= 0) ? words[0] : (line + separator + words[0]));
				words.RemoveAt(0);
			}
			pageLines.Add(line);
			if (pageLines.Count != lines)
			{
				continue;
			}
			page = "";
			for (int i = 0; i < lines; i++)
			{
				page += pageLines[i];
				if (i < lines - 1)
				{
					page += "\n";
				}
			}
			pageLines.Clear();
			pageLines.TrimExcess();
			Trace.Log(page);
			_allText.Add(page);
		}
		if (pageLines.Count > 0)
		{
			page = "";
			for (int j = 0; j < pageLines.Count; j++)
			{
				page += pageLines[j];
				if (j < lines - 1)
				{
					page += "\n";
				}
			}
			pageLines.Clear();
			pageLines.TrimExcess();
			_allText.Add(page);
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
