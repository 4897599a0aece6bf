using UnityEngine;
using UnityEngine.UI;

// DESC: A text that floats above its target; with a duration below zero it lasts as long as the target
public class FloatingTextScript : MonoBehaviour
{
	private GameObject _target;
	private float _duration = -1f;
	private Vector3 _offset = new Vector3(0, 1, 0);

	public void Initialize(GameObject target, string text, float duration)
	{
		_target = target;
		_duration = duration;
		Text label = GetComponentInChildren<Text>();
		if (label != null) label.text = text;
		if (_duration >= 0) Destroy(gameObject, _duration);
	}

	void LateUpdate()
	{
		if (_target == null)
		{
			Destroy(gameObject);
			return;
		}
		transform.position = _target.transform.position + _offset;
	}
}
