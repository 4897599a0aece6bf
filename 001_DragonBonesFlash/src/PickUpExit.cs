using UnityEngine;

// DESC: The stage's exit; the player leaves through it by jumping on it
public class PickUpExit : PickUpBase
{
	protected override void doPickup(GameObject go)
	{
	}

	public bool doExit()
	{
		if (!GameManager.Instance.GameStarted) return false;
		GameEventManager.Instance.ExitStage(GameObject.FindGameObjectWithTag("Player"));
		return true;
	}
}
