using UnityEngine;

// DESC: The game modes, in the order of AnalyticsManager's labels (Endless, Campaign, Boss, Survival)
public enum GameMode
{
	ENDLESS,
	CAMPAIGN,
	BOSSRUSH,
	SURVIVAL
}
