/*
 * Blinks a map dot: after waiting Delay seconds, it swaps the Image between ActiveDot and
 * InactiveDot every second, until the object is disabled or destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapDotHandler : MonoBehaviour
{
	public Sprite ActiveDot;
	public Sprite InactiveDot;

	public float Delay;

	void Start()
	{
		StartCoroutine (spriteLoop ());
	}

	IEnumerator spriteLoop()
	{
		yield return new WaitForSeconds (Delay);

		while (true) {
			gameObject.GetComponent<Image> ().sprite = ActiveDot;
			yield return new WaitForSeconds (1f);
			gameObject.GetComponent<Image> ().sprite = InactiveDot;
			yield return new WaitForSeconds (1f);
		}
	}
}
