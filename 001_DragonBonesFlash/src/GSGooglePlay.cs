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
		PlayGamesClientConfiguration _config = new PlayGamesClientConfiguration.Builder()
		.Build();
		PlayGamesPlatform.InitializeInstance(_config);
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
		Achievement _a = (Achievement)PlayGamesPlatform.Instance.GetAchievement(_achievementID[id]);

		if(_a.CurrentSteps < AchievementManager.Instance.GetAchievements()[id].progress)
		{
			int _stepsToIncrement = AchievementManager.Instance.GetAchievements()[id].progress - _a.CurrentSteps;

			PlayGamesPlatform.Instance.IncrementAchievement(_achievementID[id],
			                                                _stepsToIncrement, (bool success) =>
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
