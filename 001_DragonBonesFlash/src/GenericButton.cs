/*
 * Gives a button shared feedback: each click is logged to analytics under the object's name,
 * pressing scales it to 1.05 and plays a quiet sound, and releasing scales it back to 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(EventTrigger))]
public class GenericButton : MonoBehaviour
{
	private Button _button;

	private EventTrigger _trigger;

	private AudioSource _audioSource;

	private void Start()
	{
		_button = base.gameObject.GetComponent<Button>();
		_button.onClick.AddListener(delegate
		{
			AnalyticsManager.Instance.LogButtonEvent(base.gameObject.name);
		});
		_trigger = base.gameObject.GetComponent<EventTrigger>();
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerUp;
		entry.callback.AddListener(delegate
		{
			LeanTween.scale(base.gameObject, new Vector3(1f, 1f, 1f), 0.15f);
		});
		_trigger.triggers.Add(entry);
		// Added at Start, so each button plays its press sound through its own source, at volume
		// 0.05.
		_audioSource = base.gameObject.AddComponent<AudioSource>();
		EventTrigger.Entry entry2 = new EventTrigger.Entry();
		entry2.eventID = EventTriggerType.PointerDown;
		entry2.callback.AddListener(delegate
		{
			LeanTween.scale(base.gameObject, new Vector3(1.05f, 1.05f, 1.05f), 0.15f);
			_audioSource.PlayOneShot(Resources.Load<AudioClip>("Audio/target"), 0.05f);
		});
		_trigger.triggers.Add(entry2);
	}

	public void RemoveTriggers()
	{
		// Clears every trigger entry, which stops the press scaling and sound; the analytics
		// listener sits on the Button and stays.
		_trigger.triggers.Clear();
	}

	private void Update()
	{
	}
}
