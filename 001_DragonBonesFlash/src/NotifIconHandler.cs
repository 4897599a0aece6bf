/*
 * Adds and removes a notification badge over this UI element. AddIcon loads the "UI/NotifIcon"
 * prefab and places it near the element's top-right area. It then parents the badge to the element
 * so the badge moves with it.
 */
using UnityEngine;

public class NotifIconHandler : MonoBehaviour {

	GameObject _icon = null;
	RectTransform _rt;
	RectTransform _irt;

	void Start () {

	}

	public void AddIcon () {
		_icon = (GameObject)Instantiate(AssetManager.Instance.Load("UI/NotifIcon"));
		_rt = gameObject.GetComponent<RectTransform>();
		_irt = _icon.GetComponent<RectTransform>();
		_irt.transform.SetParent(gameObject.GetComponent<RectTransform>().parent.parent);
		_irt.transform.SetParent(_rt.parent);
		// The badge sits at this element's local position, offset by half its width and a third of
		// its height. For example, a 200x90 element puts it 100 right and 30 up.
		_irt.anchoredPosition = (Vector2)_rt.localPosition + new Vector2(_rt.sizeDelta.x*0.5f, (_rt.sizeDelta.y*0.33f));
		_irt.transform.localScale = new Vector3(1f, 1f, 1f);
		// SetParent keeps the world position here, so the offset set above still holds once the
		// badge is a child of this element.
		_irt.transform.SetParent(_rt);
	}

	/// <summary>
	/// Only the badge from the latest AddIcon is tracked, and destroying it is skipped when none
	/// was added.
	/// </summary>
	public void RemoveIcon () {
		if (_icon != null) {
			Destroy(_icon);
		}
	}

	// Update is called once per frame
	void Update () {

	}
}
