using System.Collections.Generic;

#if UNITY_ANDROID
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;    
using UnityEngine.SocialPlatforms;
#endif

public class GSGooglePlay : GSInterface
{
	public override void Initialize()
	{
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
		.Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();

		initIDs();
	}

	private void initIDs()
	{
		_achievementID = new Dictionary<string, string>();

		_achievementID.Add(AchievementManager.ACHIEVEMENT_ELIMINATE, 	"ACHIEVEMENT_ID_PLACEHOLDER_1");
		_achievementID.Add(AchievementManager.ACHIEVEMENT_CIVILIANS, 	"ACHIEVEMENT_ID_PLACEHOLDER_2");
		_achievementID.Add(AchievementManager.ACHIEVEMENT_OBJECTS, 		"ACHIEVEMENT_ID_PLACEHOLDER_3");
		_achievementID.Add(AchievementManager.ACHIEVEMENT_UPGRADES, 	"ACHIEVEMENT_ID_PLACEHOLDER_4");
		_achievementID.Add(AchievementManager.ACHIEVEMENT_MODS, 		"ACHIEVEMENT_ID_PLACEHOLDER_5");
		_achievementID.Add(AchievementManager.ACHIEVEMENT_STAGES, 		"ACHIEVEMENT_ID_PLACEHOLDER_6");
		_achievementID.Add(AchievementManager.ACHIEVEMENT_BOSSES, 		"ACHIEVEMENT_ID_PLACEHOLDER_7");
	}

	public override void Authenticate(System.Action<bool> didAuthenticate)
	{
		Social.localUser.Authenticate(didAuthenticate);
	}

	public override void SignOut()
	{
		PlayGamesPlatform.Instance.SignOut();
	}

	public override void IncrementAchievement(string id)
	{
		Achievement achievement = PlayGamesPlatform.Instance.GetAchievement(_achievementID[id]);

		if(achievement.CurrentSteps < AchievementManager.Instance.GetAchievements()[id].progress)
		{
			int stepsToIncrement = AchievementManager.Instance.GetAchievements()[id].progress - achievement.CurrentSteps;

			PlayGamesPlatform.Instance.IncrementAchievement(_achievementID[id],
			                                                stepsToIncrement, (bool success) =>
			{
			});
		}
	}

	public override void SyncAchievements()
	{
		foreach(string key in _achievementID.Keys)
		{
			IncrementAchievement(key);
		}
	}

	public override void OpenNativeAchievements()
	{
		SyncAchievements();

		PlayGamesPlatform.Instance.ShowAchievementsUI();
	}
}
