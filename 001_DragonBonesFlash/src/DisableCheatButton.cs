/*
 * Hides the object it is attached to as soon as it wakes.
 */
using UnityEngine;

public class DisableCheatButton : MonoBehaviour
{
	private void Awake()
	{
		base.gameObject.SetActive(false);
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
