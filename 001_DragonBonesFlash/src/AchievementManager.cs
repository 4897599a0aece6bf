using UnityEngine;

public class AchievementManager
{
}
