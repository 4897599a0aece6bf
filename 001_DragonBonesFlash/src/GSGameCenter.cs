using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

#if UNITY_IPHONE
using UnityEngine.SocialPlatforms.GameCenter;
using FuseMisc;
#endif

public class GSGameCenter : GSInterface
{
	private Dictionary<string, IAchievement> _currentAchievements = null;

	public override void Initialize()
	{
		initIDs();
	}

	private void initIDs()
	{
		_achievementID = new Dictionary<string, string>();

		_achievementID.Add(AchievementManager.ACHIEVEMENT_ELIMINATE, 	AchievementManager.ACHIEVEMENT_ELIMINATE);
		_achievementID.Add(AchievementManager.ACHIEVEMENT_CIVILIANS, 	AchievementManager.ACHIEVEMENT_CIVILIANS);
		_achievementID.Add(AchievementManager.ACHIEVEMENT_OBJECTS, 		AchievementManager.ACHIEVEMENT_OBJECTS);
		_achievementID.Add(AchievementManager.ACHIEVEMENT_UPGRADES, 	AchievementManager.ACHIEVEMENT_UPGRADES);
		_achievementID.Add(AchievementManager.ACHIEVEMENT_MODS, 		AchievementManager.ACHIEVEMENT_MODS);
		_achievementID.Add(AchievementManager.ACHIEVEMENT_STAGES, 		AchievementManager.ACHIEVEMENT_STAGES);
		_achievementID.Add(AchievementManager.ACHIEVEMENT_BOSSES, 		AchievementManager.ACHIEVEMENT_BOSSES);
	}

	public override void Authenticate(Action<bool> didAuthenticate)
	{
		// authenticate user:
		Action<bool> callback = (bool success) =>
		{
			if(success == true)
			{
				Social.LoadAchievements(ProcessLoadedAchievements);
				didAuthenticate(true);
			} else
			{
				didAuthenticate(false);
			}
		};
		
		Social.localUser.Authenticate(callback);
	}

	private void ProcessLoadedAchievements (IAchievement[] achievements)
	{
		_currentAchievements = new Dictionary<string, IAchievement>();

		if (achievements.Length == 0)
			UnityEngine.Debug.Log ("Error: no achievements found");
		else
		{
			UnityEngine.Debug.Log ("Got "+achievements.Length+" achievements");
		
			foreach (IAchievement achievement in achievements)
			{
				UnityEngine.Debug.Log(achievement.id + " " + achievement.percentCompleted);
				_currentAchievements.Add(achievement.id, achievement);
			}
		}
	}

	public override void SignOut()
	{

	}

	public override void IncrementAchievement(string id)
	{
		if(_currentAchievements == null)
		{
			UnityEngine.Debug.Log("No Interface detected.");
			return;
		}

		IAchievement achievement;
		_currentAchievements.TryGetValue(_achievementID[id], out achievement);

		AchievementManager.AchievementData data = AchievementManager.Instance.GetAchievements()[id];

		float percent = 100f * data.progress / data.tiers[data.tiers.Count-1];

		if(achievement == null || achievement.percentCompleted < percent)
		{
            Social.ReportProgress(_achievementID[id],
                                  percent, (bool result)=>
            {
                if(result)
                {
                    UnityEngine.Debug.Log("Successfully reported achievement progress");
                } else
                {
                    UnityEngine.Debug.Log("Failed to report achievement");
                }
            });
		}

		Social.LoadAchievements(ProcessLoadedAchievements);
	}

	public override void SyncAchievements()
	{
		foreach(string id in _achievementID.Keys)
		{
			IncrementAchievement(id);
		}
	}

	public override void OpenNativeAchievements()
	{
        Social.ShowAchievementsUI();
	}
}
