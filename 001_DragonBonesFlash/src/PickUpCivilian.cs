using UnityEngine;

// DESC: A civilian that the player rescues by reaching it
public class PickUpCivilian : PickUpBase
{
	protected override void doPickup(GameObject go)
	{
		base.doPickup(go);
		AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_CIVILIANS, 1);
	}
}
