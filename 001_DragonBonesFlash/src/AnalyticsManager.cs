/*
 * Wraps a GoogleAnalyticsV4 component in a lazily built singleton and turns game events into
 * Google Analytics event and timing hits, most of them also echoed through Trace.Log. The Instance
 * getter builds the manager once and runs the first-time-user check. On each access it also finds
 * or creates the GAv4 object if _sdk is still null, so public log methods should be reached
 * through Instance. Screen and shop durations come from fields that hold the open screen and a
 * start time, so enter and exit calls must pair up. Many public methods also call private helpers
 * that repeat the event under a "Daily Activity N" category, where N counts days since install
 * starting at 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AnalyticsManager
{
	private static AnalyticsManager _instance;
	/// <summary>
	/// Last path segment of the screen being timed. Empty means no screen is open, and
	/// LogScreenExit then falls back to the active Unity scene.
	/// </summary>
	private string _currentScene = "";
	/// <summary>
	/// Time.time of the last screen duration hit. It starts at 0, so the first duration is measured
	/// from the start of Time.time.
	/// </summary>
	private float _prevTime;

	/// <summary>
	/// True between LogShopUp and LogShopDown. A second LogShopUp checks it and closes the earlier
	/// shop timing first.
	/// </summary>
	private bool _shopUp = false;
	private float _shopTime;

	/// <summary>
	/// Stays null until grabAnalyticsObject sets it. Every log method dereferences it without a
	/// check.
	/// </summary>
	private GoogleAnalyticsV4 _sdk = null;

	public static string CatScreenDuration = "ScreenDuration";
	public static string CatButtonPress = "ButtonPress";
	public static string CatCoinsFromGame = "Coins From Game Mode";
	public static string CatShopBuy = "Coins Spent";
	public static string CatIAPBuy = "Buy IAP";
	public static string CatPowerups = "Powerups";
	public static string CatRescues = "Rescues";
	public static string CatContinues = "Continues";
	public static string CatAlienStart = "Start With Alien";
	public static string CatAlienDeath = "Dead Alien";
	public static string CatAlienEnd = "End With Alien";
	public static string CatCampaignUnlock = "Campaign Unlocks";
	public static string CatWeekly = "Weekly Activity";
	/// <summary>
	/// The trailing space matters: the day number is appended directly, so day 3 becomes "Daily
	/// Activity 3".
	/// </summary>
	public static string CatDaily = "Daily Activity ";
	public static string CatButtonAds = "Lobby Ads";
	public static string CatBoostAds = "Boost Ads";
	public static string CatTotalAds = "Total Ads";
	public static string CatFTUE = "First Time User Experience";
	public static string CatFailedAds = "Failed Ads";

	public static string ActUsedAlien = "Used Alien";
	/// <summary>
	/// Alien names are appended to these actions, giving for example "Upgraded " plus the name, so
	/// the trailing spaces separate the words.
	/// </summary>
	public static string ActUpgradeAlien = "Upgraded ";
	public static string ActUnlockAlien = "Unlocked ";
	public static string ActSectorUnlock = "Sector Unlock ";
	public static string ActLevelUnlock = "Level Unlock ";
	public static string ActAds = "Ads";
	public static string ActBoostTime = "Boost Time";

	public static string ShopContinueCoins = "Continue With Coins";
	public static string ShopSkipLevels = "Skip Level With Coins";

	public static string LabelAds = "Ads";
	public static string LabelEndless = "Endless";
	public static string LabelCampaign = "Campaign";
	public static string LabelBoss = "Boss";
	public static string LabelSurvival = "Survival";

	public static string IAPCoinPack1 = "Pack: 3000 Coins";
	public static string IAPCoinPack2 = "Pack: 12000 Coins";
	public static string IAPCoinPack3 = "Pack: 50000 Coins";
	public static string IAPStoryPack = "Pack: Story";
	public static string IAPStoryBundle1 = "Pack: Story + 50000 Coins";
	public static string IAPStoryBundle2 = "Pack: Story + 6 Base Aliens + 50000 Coins";
	public static string IAPStoryBundle3 = "Pack: Story + 6 Upgraded Aliens + 50000 Coins";
	public static string IAPStoryBundle4 = "Pack: Story + 6 Upgraded Aliens + 6 Expansion Aliens + 50000 Coins";

	/// <summary>
	/// Category and labels for the daily login, quest and roulette hits sent by the last three
	/// public methods.
	/// </summary>
	public static string CatActivities = "Daily Activities";
	public static string ActDailyLogin = "Daily Login";
	public static string ActDailyQuests = "Daily Quests";
	public static string LabelQuestStory = "Quest Story";
	public static string LabelQuestEndless = "Quest Endless";
	public static string LabelQuestCollect = "Quest Collect";
	public static string ActDailyRouletteSpin = "Daily Roulette Spin";
	public static string ActDailyRouletteResults =  "Daily Roulette Result";
	public static string LabelRouletteAlien = "Roulette Alien Tickets";
	public static string LabelRouletteContinue1 = "Roulette 1x Continue";
	public static string LabelRouletteContinue3 = "Roulette 3x Continue";
	public static string LabelRouletteCoins100 = "Roulette 100 Coins";
	public static string LabelRouletteCoins300 = "Roulette 300 Coins";
	public static string LabelRouletteCoins700 = "Roulette 700 Coins";
	public static string LabelRouletteCoins1500 = "Roulette 1500 Coins";
	public static string ActAlienTickets =  "Alien Ticket Result";

	/// <summary>
	/// Only traces. The FTUE check runs in init, which Instance calls right after construction.
	/// </summary>
	public AnalyticsManager()
	{
		Trace.Log ("NEW ANALYTICS MANAGER");
	}
	
	/// <summary>
	/// Reuses a scene object named "GAv4" if one exists. Otherwise it instantiates the Resources
	/// prefab "UI/GAv4" and renames the clone so that later Find calls return it rather than a
	/// "(Clone)" name. Because _sdk is a Unity component, a destroyed object compares equal to null
	/// here, so it is looked up again.
	/// </summary>
	public void grabAnalyticsObject()
	{
		if (_sdk == null) 
		{
			if (GameObject.Find ("GAv4") != null) 
			{
				_sdk = GameObject.Find ("GAv4").GetComponent<GoogleAnalyticsV4>();
			}

			// This also covers a "GAv4" object that exists but has no GoogleAnalyticsV4 component:
			// a fresh prefab is spawned.
			if (_sdk == null) 
			{
				_sdk = (UnityEngine.Object.Instantiate(Resources.Load("UI/GAv4")) as GameObject).GetComponent<GoogleAnalyticsV4>();
				_sdk.name = "GAv4";
			}
		}
	}

	/// <summary>
	/// Creation and init happen only on the first access. The analytics object is re-checked on
	/// every access, in case the scene that held it was unloaded.
	/// </summary>
	public static AnalyticsManager Instance { 
		get {
			if (_instance == null)
			{
				_instance = new AnalyticsManager ();
				_instance.init ();
			}

			_instance.grabAnalyticsObject ();
			return _instance;
		}
	}

	/// <summary>
	/// Set once by checkFTUE when the singleton is built. It gates all three LogFTUEGeneric
	/// overloads for the rest of the session.
	/// </summary>
	public static bool FirstTimeUserExp = false;

	public void init()
	{
		checkFTUE ();
	}

	private void checkFTUE()
	{
		// "null" is the default returned when nothing is stored under INSTALL_TIME. Getting it
		// back therefore marks a first run.
		if (DataMaskManager.GetDecryptedString ("INSTALL_TIME", "null") == "null") 
		{
			FirstTimeUserExp = true;
		} 
		else 
		{
			FirstTimeUserExp = false;
		}
	}

	/// <summary>
	/// Keeps only the text after the last '/'. For example "Scenes/Lobby" gives "Lobby", and a name
	/// without a slash is returned unchanged.
	/// </summary>
	string splitName(string name)
	{
		if (name.Contains ("/")) {
			string[] names = name.Split ('/');
			return names [names.Length - 1];
		} 
		return name;
	}

	public void LogScreenEnter(string name)
	{
		grabAnalyticsObject ();

		// Entering the screen that is already current sends no duration and does not reset
		// _prevTime, so its time keeps accumulating.
		if (splitName (name) != _currentScene) {
			LogScreenExit (_currentScene);
		}

		_currentScene = splitName (name);
		_sdk.LogScreen (_currentScene);
		Trace.Log ("[Analytics] " + _currentScene + " Log");
	}

	/// <summary>
	/// The duration hit is named after _currentScene, not the argument. When no screen is open it
	/// falls back to the active scene's last path segment.
	/// </summary>
	public void LogScreenExit(string name)
	{
		if (_currentScene == "") {
			_currentScene = splitName (SceneManager.GetActiveScene ().name);
			name = _currentScene;
		}

		// This must run before _currentScene is cleared, because logScreenDuration reads it for
		// the timing name.
		logScreenDuration ();
		_currentScene = "";
	}

	/// <summary>
	/// Converts elapsed seconds to milliseconds. For example, entering at 12.5 and leaving at 15.75
	/// gives a diff of 3.25 and an interval of 3250. Resetting _prevTime makes the next screen
	/// measure from this moment.
	/// </summary>
	private void logScreenDuration()
	{
		float diff = Time.time - _prevTime;
		_prevTime = Time.time;

		_sdk.LogTiming (new TimingHitBuilder().SetTimingCategory(CatScreenDuration).SetTimingInterval((long)(diff*1000L)).SetTimingName(_currentScene));
		Trace.Log ("[Analytics] " + CatScreenDuration + " " + _currentScene + " > " + diff);
	}
		
	/// <summary>
	/// The hit uses the button name as the action and the full active scene name as the label. The
	/// trace joins the split scene name and button, such as "Lobby_Play".
	/// </summary>
	public void LogButtonEvent(string name)
	{
		string action = splitName (SceneManager.GetActiveScene().name) + "_" + name;
		_sdk.LogEvent (new EventHitBuilder().SetEventCategory(CatButtonPress).SetEventLabel(SceneManager.GetActiveScene().name).SetEventAction(name));
		Trace.Log ("[Analytics] " + CatButtonPress + " > " + action);
	}

	/// <summary>
	/// Does not touch _currentScene or _prevTime, so the underlying screen's duration still
	/// includes the time the shop was open.
	/// </summary>
	public void LogShopUp()
	{
		if (_shopUp)
		{
			LogShopDown ();
		}

		_sdk.LogScreen ("ShopPopup");
		_shopUp = true;

		_shopTime = Time.time;
	}

	/// <summary>
	/// Measures from _shopTime. Called without a preceding LogShopUp, it measures from 0 or from
	/// the last close.
	/// </summary>
	public void LogShopDown()
	{
		float diff = Time.time - _shopTime;
		_shopTime = Time.time;
	
		_sdk.LogTiming (new TimingHitBuilder().SetTimingCategory(CatScreenDuration).SetTimingInterval((long)(diff*1000L)).SetTimingName("ShopPopup"));
		Trace.Log ("[Analytics] " + CatScreenDuration + " " + _currentScene + " " + diff);
		_shopUp = false;
	}

	/// <summary>
	/// sessionType indexes a five-entry list: Endless 0, Campaign 1, Boss 2, Survival 3, Ads 4.
	/// Values outside 0–4 throw ArgumentOutOfRangeException. The coins are also counted under the
	/// day-since-install category.
	/// </summary>
	public void LogSessionCoins(int coins, int sessionType, int level)
	{
		List<string> labels = new List<string> ();
		labels.Add (AnalyticsManager.LabelEndless);
		labels.Add (AnalyticsManager.LabelCampaign);
		labels.Add (AnalyticsManager.LabelBoss);
		labels.Add (AnalyticsManager.LabelSurvival);
		labels.Add (AnalyticsManager.LabelAds);

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatCoinsFromGame).SetEventAction(labels[sessionType]).SetEventLabel(LevelsLabel(level, sessionType)).SetEventValue(coins));
		logWeeklyActivityCoins (sessionType, coins);
		Trace.Log ("[Analytics] " + CatCoinsFromGame + " > " + (GameMode)sessionType + " > " + LevelsLabel(level, sessionType) + " > " + coins);
	}

	public void LogShopBuy(string name, string label, int price)
	{
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatShopBuy).SetEventAction(name).SetEventLabel(label).SetEventValue(price));
		Trace.Log ("[Analytics] " + CatShopBuy + " > " + name + " > " + price);
	}

	/// <summary>
	/// An unlock sends "Unlocked &lt;name&gt;" with only the price. An upgrade sends "Upgraded
	/// &lt;name&gt;" with the label "&lt;label&gt; &lt;level&gt;". Both are mirrored into the daily
	/// category.
	/// </summary>
	public void LogAlienBuy(string name, bool unlock, string label, int level, int price)
	{
		if (unlock) 
		{
			_sdk.LogEvent (new EventHitBuilder ().SetEventCategory (CatShopBuy).SetEventAction (AnalyticsManager.ActUnlockAlien + name).
				SetEventValue (price));
			Trace.Log ("[Analytics] " + CatShopBuy + " > " + AnalyticsManager.ActUnlockAlien + name + " > " + price);
		} 
		else 
		{
			_sdk.LogEvent (new EventHitBuilder ().SetEventCategory (CatShopBuy).SetEventAction (AnalyticsManager.ActUpgradeAlien + name).
				SetEventLabel (label + " " + level).SetEventValue (price));
			Trace.Log ("[Analytics] " + CatShopBuy + " > " + AnalyticsManager.ActUpgradeAlien + name + " > " + label + " " + level + " > " + price);
		}

		logWeeklyActivityAlienBuy (name, unlock, label, level, price);
	}

	/// <summary>
	/// The name is used as the event action and again as the daily-activity label.
	/// </summary>
	public void LogIAPBuy(string name, string label, int price)
	{
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatIAPBuy).SetEventAction(name).SetEventLabel(label).SetEventValue(price));
		logWeeklyActivityIAPBuy (name);
		Trace.Log ("[Analytics] " + CatIAPBuy + " " + name + " > " + price);
	}

	/// <summary>
	/// The level label comes from LevelsLabel, so only sessionType 0–2 produce a level band; other
	/// types give "0".
	/// </summary>
	public void LogPowerup(string name, int sessionType, int level)
	{
		List<string> labels = new List<string> ();
		labels.Add (AnalyticsManager.LabelEndless);
		labels.Add (AnalyticsManager.LabelCampaign);
		labels.Add (AnalyticsManager.LabelBoss);
		labels.Add (AnalyticsManager.LabelSurvival);

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatPowerups).SetEventAction(name).SetEventLabel(LevelsLabel(level, sessionType)));
		Trace.Log ("[Analytics] " + CatPowerups + " > " + name + " > " + LevelsLabel(level, sessionType));
	}

	/// <summary>
	/// Same shape as LogPowerup but filed under the Rescues category.
	/// </summary>
	public void LogPowerupAlien(string name, int sessionType, int level)
	{
		List<string> labels = new List<string> ();
		labels.Add (AnalyticsManager.LabelEndless);
		labels.Add (AnalyticsManager.LabelCampaign);
		labels.Add (AnalyticsManager.LabelBoss);
		labels.Add (AnalyticsManager.LabelSurvival);

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatRescues).SetEventAction(name).SetEventLabel(LevelsLabel(level, sessionType)));
		Trace.Log ("[Analytics] " + CatRescues + " > " + name + " > " + LevelsLabel(level, sessionType));
	}

	/// <summary>
	/// Endless levels are grouped into bands of four ending at a multiple of 4. Level 6 gives
	/// ceil(6/4)=2, times 4 is 8, so "Endless 5 - 8". Level 4 gives "Endless 1 - 4", and level 0
	/// gives "Endless -3 - 0". Story and Boss append the raw level, and any other type returns "0".
	/// </summary>
	public string LevelsLabel(int level, int sessionType)
	{
		string label = "0";

		if (sessionType == 0) {
			float groupsOfValues = 4.0f;
			int groupLevel = Mathf.CeilToInt (level / groupsOfValues) * (int)groupsOfValues;
			label = "Endless " + (groupLevel - 3).ToString () + " - " + groupLevel.ToString ();
		} else if (sessionType == 1) {
			label = "Story " + level;
		} else if (sessionType == 2) {
			label = "Boss " + level;
		}

		return label;
	}

	/// <summary>
	/// Only sessionType 0–3 are valid here, because the list has four entries.
	/// </summary>
	public void LogContinue(int cost, int sessionType, int level)
	{
		List<string> labels = new List<string> ();
		labels.Add (AnalyticsManager.LabelEndless);
		labels.Add (AnalyticsManager.LabelCampaign);
		labels.Add (AnalyticsManager.LabelBoss);
		labels.Add (AnalyticsManager.LabelSurvival);

		// A zero cost forces index 3, so the action becomes LabelSurvival and LevelsLabel returns
		// "0" regardless of the real mode.
		if (cost == 0) 
		{
			sessionType = 3;
		}

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatContinues).SetEventAction(labels[sessionType]).SetEventLabel(LevelsLabel(level, sessionType)).SetEventValue(cost));
		Trace.Log ("[Analytics] " + CatContinues + " > " + labels[sessionType] + " > " + LevelsLabel(level, sessionType));
	}

	/// <summary>
	/// Sends two hits: a generic one with the level as the value, and a per-alien category with the
	/// level band. It then records the session under the day-since-install category.
	/// </summary>
	public void LogAlienStart(string name, int sessionType, int level)
	{
		List<string> labels = new List<string> ();
		labels.Add (AnalyticsManager.LabelEndless);
		labels.Add (AnalyticsManager.LabelCampaign);
		labels.Add (AnalyticsManager.LabelBoss);
		labels.Add (AnalyticsManager.LabelSurvival);

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatAlienStart).SetEventAction(name).SetEventLabel(labels[sessionType]).SetEventValue(level));
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatAlienStart + " " + name).SetEventAction(labels[sessionType]).SetEventLabel(LevelsLabel(level, sessionType)));
		Trace.Log ("[Analytics] " + CatAlienStart + " > " + name + " > " + (GameMode)sessionType + " > " + level);
		Trace.Log ("[Analytics] " + CatAlienStart + " " + name + " > " + (GameMode)sessionType + " > " + LevelsLabel(level, sessionType));

		logWeeklyActivityAlienSession (name, sessionType, level);
	}

	/// <summary>
	/// Same pair of hits as LogAlienStart, but with no daily-activity copy.
	/// </summary>
	public void LogAlienEnd(string name, int sessionType, int level)
	{
		List<string> labels = new List<string> ();
		labels.Add (AnalyticsManager.LabelEndless);
		labels.Add (AnalyticsManager.LabelCampaign);
		labels.Add (AnalyticsManager.LabelBoss);
		labels.Add (AnalyticsManager.LabelSurvival);

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatAlienEnd).SetEventAction(name).SetEventLabel(labels[sessionType]).SetEventValue(level));
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatAlienEnd + " " + name).SetEventAction(labels[sessionType]).SetEventLabel(LevelsLabel(level, sessionType)));
		Trace.Log ("[Analytics] " + CatAlienEnd + " > " + name + " > " + (GameMode)sessionType + " > " + level);
		Trace.Log ("[Analytics] " + CatAlienEnd + " " + name + " > " + (GameMode)sessionType + " > " + LevelsLabel(level, sessionType));
	}
	/// <summary>
	/// Sends three hits: the generic death with its cause, a per-alien "Cause" category, and a
	/// per-alien "Mode" category, the last two labelled with the level band.
	/// </summary>
	public void LogAlienDeath(string name, string cause, int sessionType, int level)
	{
		List<string> labels = new List<string> ();
		labels.Add (AnalyticsManager.LabelEndless);
		labels.Add (AnalyticsManager.LabelCampaign);
		labels.Add (AnalyticsManager.LabelBoss);
		labels.Add (AnalyticsManager.LabelSurvival);

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatAlienDeath).SetEventAction(name).SetEventLabel(cause));
		_sdk.LogEvent (new EventHitBuilder ().SetEventCategory (CatAlienDeath + " " + name + " Cause").SetEventAction(cause).SetEventLabel(LevelsLabel(level, sessionType)));
		_sdk.LogEvent (new EventHitBuilder ().SetEventCategory (CatAlienDeath + " " + name + " Mode").SetEventAction(labels[sessionType]).SetEventLabel(LevelsLabel(level, sessionType)));
		Trace.Log ("[Analytics] " + CatAlienDeath + " > " + name + " > " + cause + " > " + level);
		Trace.Log ("[Analytics] " + CatAlienDeath + " " + name + " Cause > " + cause + " > " + LevelsLabel(level, sessionType));
		Trace.Log ("[Analytics] " + CatAlienDeath + " " + name + " Mode" + labels[sessionType] + " > " + LevelsLabel(level, sessionType));
	}

	public void LogCampaignUnlock(int sector, int level)
	{
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatCampaignUnlock).SetEventAction(ActSectorUnlock+sector).SetEventLabel(ActLevelUnlock+level));
		logWeeklyActivityCampaignUnlock (sector, level);
		Trace.Log ("[Analytics] " + CatCampaignUnlock + " > " + ActSectorUnlock + sector + " > " + ActLevelUnlock + level);
	}

	/// <summary>
	/// The install day counts as day 1: an install at midnight three days before today gives 3 + 1
	/// = 4. TimeSpan.Days truncates, so a time of day on the install date lowers the count by one.
	/// </summary>
	int dayDifference()
	{
		DateTime installDate = SaveManager.Instance.GetInstallTime ();
		return (DateTime.Today - installDate).Days + 1;
	}

	/// <summary>
	/// One "Weekly Activity" hit per tracked action, with the action "Daily Activity N". This lets
	/// a per-day count be read from a single category.
	/// </summary>
	void logWeeklyActivity()
	{
		int day = dayDifference ();

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatWeekly).SetEventAction(CatDaily+day));
		Trace.Log ("[Analytics] " + CatWeekly + " > " + CatDaily + day);
	}

	/// <summary>
	/// Adds two hits in the "Daily Activity N" category: the mode played with its level band, and
	/// which alien was used.
	/// </summary>
	void logWeeklyActivityAlienSession(string name, int sessionType, int level)
	{
		logWeeklyActivity ();

		int day = dayDifference ();

		List<string> labels = new List<string> ();
		labels.Add (AnalyticsManager.LabelEndless);
		labels.Add (AnalyticsManager.LabelCampaign);
		labels.Add (AnalyticsManager.LabelBoss);
		labels.Add (AnalyticsManager.LabelSurvival);

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily+day).SetEventAction("Played " + labels[sessionType]).SetEventLabel(LevelsLabel(level, sessionType)));
		Trace.Log ("[Analytics] " + CatDaily + day + " > Played " + labels[sessionType] + " > " + LevelsLabel(level, sessionType));
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily+day).SetEventAction(ActUsedAlien).SetEventLabel(name));
		Trace.Log ("[Analytics] " + CatDaily + day + " > " + ActUsedAlien + " > " + name);
	}

	void logWeeklyActivityAlienBuy(string name, bool unlock, string label, int level, int price)
	{
		logWeeklyActivity ();

		int day = dayDifference ();

		if (unlock) 
		{
			_sdk.LogEvent (new EventHitBuilder ().SetEventCategory (CatDaily + day).SetEventAction (AnalyticsManager.ActUnlockAlien + name).
				SetEventValue (price));
			Trace.Log ("[Analytics] " + CatDaily + day + " > " + AnalyticsManager.ActUnlockAlien + name + " > " + price);
		} 
		else 
		{
			_sdk.LogEvent (new EventHitBuilder ().SetEventCategory (CatDaily + day).SetEventAction (AnalyticsManager.ActUpgradeAlien + name).
				SetEventLabel (label + " " + level).SetEventValue (price));
			Trace.Log ("[Analytics] " + CatDaily + day + " > " + AnalyticsManager.ActUpgradeAlien + name + " > " + label + " " + level + " > " + price);
		}
	}

	void logWeeklyActivityCampaignUnlock(int sector, int level)
	{
		logWeeklyActivity ();

		int day = dayDifference ();

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily+day).SetEventAction(ActSectorUnlock+sector).SetEventLabel(ActLevelUnlock+level));
		Trace.Log ("[Analytics] " + CatDaily + day + " > " + ActSectorUnlock + sector + " > " + ActLevelUnlock + level);
	}

	void logTotalAds(string provider)
	{
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatTotalAds).SetEventAction(ActAds).SetEventLabel(provider));
	}

	/// <summary>
	/// Each ad view produces a Total Ads hit, a weekly hit and a daily hit. The public caller then
	/// adds its own category hit.
	/// </summary>
	void logWeeklyActivityAds(string provider)
	{
		logTotalAds (provider);

		logWeeklyActivity ();

		int day = dayDifference ();
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily + day).SetEventAction(ActAds).SetEventLabel(provider));
	}

	public void LogContinueAds(string provider)
	{
		logWeeklyActivityAds (provider);

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatContinues).SetEventAction(ActAds).SetEventLabel(provider));
	}

	public void LogButtonAds(string provider)
	{
		logWeeklyActivityAds (provider);

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatButtonAds).SetEventAction(ActAds).SetEventLabel(provider));
	}

	void logWeeklyActivityIAPBuy(string label)
	{
		logWeeklyActivity ();

		int day = dayDifference ();

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily + day).SetEventAction(CatIAPBuy).SetEventLabel(label));
	}

	/// <summary>
	/// Uses the same five-entry list as LogSessionCoins, so index 4 (Ads) is valid here too.
	/// </summary>
	void logWeeklyActivityCoins(int sessionType, int coins)
	{
		logWeeklyActivity ();

		int day = dayDifference ();

		List<string> labels = new List<string> ();
		labels.Add (AnalyticsManager.LabelEndless);
		labels.Add (AnalyticsManager.LabelCampaign);
		labels.Add (AnalyticsManager.LabelBoss);
		labels.Add (AnalyticsManager.LabelSurvival);
		labels.Add (AnalyticsManager.LabelAds);

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily+day).SetEventAction(CatCoinsFromGame).SetEventLabel(labels[sessionType]).SetEventValue(coins));
	}

	/// <summary>
	/// All three FTUE overloads send only while FirstTimeUserExp is true, that is, on a run that
	/// started with no stored install time.
	/// </summary>
	public void LogFTUEGeneric(string action)
	{
		if (FirstTimeUserExp) 
		{
			_sdk.LogEvent (new EventHitBuilder ().SetEventCategory (CatFTUE).SetEventAction (action));
			Trace.Log ("[Analytics] [FTUE] " + CatFTUE + " > " + action);
		}
	}

	public void LogFTUEGeneric(string action, string label)
	{
		if (FirstTimeUserExp) 
		{
			_sdk.LogEvent (new EventHitBuilder ().SetEventCategory (CatFTUE).SetEventAction (action).SetEventLabel (label));
			Trace.Log ("[Analytics] [FTUE] " + CatFTUE + " > " + action + " > " + label);
		}
	}

	public void LogFTUEGeneric(string action, int value)
	{
		if (FirstTimeUserExp) 
		{
			_sdk.LogEvent (new EventHitBuilder ().SetEventCategory (CatFTUE).SetEventAction (action).SetEventValue (value));
			Trace.Log ("[Analytics] [FTUE] " + CatFTUE + " > " + action + " > " + value);
		}
	}

	public void LogBoostAds(string provider)
	{
		logWeeklyActivityAds (provider);

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatBoostAds).SetEventAction(ActAds).SetEventLabel(provider));
	}

	/// <summary>
	/// The boost time is sent as label text rather than as the event value.
	/// </summary>
	void logWeeklyActivityBoost(int time)
	{
		logWeeklyActivity ();

		int day = dayDifference ();

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily+day).SetEventAction(ActBoostTime).SetEventLabel(time.ToString()));
	}

	public void LogBoostTime(int time)
	{
		logWeeklyActivityBoost (time);

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatBoostAds).SetEventAction(ActBoostTime).SetEventLabel(time.ToString()));
	}

	/// <summary>
	/// Failed ads are neither counted in Total Ads nor in the daily categories.
	/// </summary>
	public void LogFailedAds(string location, string provider)
	{
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatFailedAds).SetEventAction(location).SetEventLabel(provider));
		Trace.Log ("[Analytics] " + CatFailedAds + " > " + location + " > " + provider);
	}

	void logWeeklyActivityDailies(string act)
	{
		logWeeklyActivity ();

		int day = dayDifference ();
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatDaily+day).SetEventAction(act));
	}

	/// <summary>
	/// The day number goes into the label, for example "Login 3". The daily copy uses only the
	/// action name.
	/// </summary>
	public void LogDailyLogin(int day)
	{
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatActivities).SetEventAction(ActDailyLogin).SetEventLabel("Login "+day));
		logWeeklyActivityDailies (ActDailyLogin);
		Trace.Log ("[Analytics] " + CatActivities + " > " + ActDailyLogin + " > " + day);
	}

	/// <summary>
	/// index selects Story 0, Endless 1 or Collect 2, and any other value throws.
	/// </summary>
	public void LogDailyQuest(int index)
	{
		List<string> quests = new List<string> ();
		quests.Add (LabelQuestStory);
		quests.Add (LabelQuestEndless);
		quests.Add (LabelQuestCollect);

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatActivities).SetEventAction(ActDailyQuests).SetEventLabel(quests[index]));
		logWeeklyActivityDailies (quests[index]);
		Trace.Log ("[Analytics] " + CatActivities + " > " + ActDailyQuests + " > " + quests[index]);
	}

	/// <summary>
	/// index follows the roulette slot order: alien tickets 0, 700 coins 1, one continue 2, 100
	/// coins 3, 300 coins 4, three continues 5. Only the alien-ticket slot sends a follow-up hit
	/// naming its result.
	/// </summary>
	public void LogDailyRoulette(int spin, int index, int alien)
	{
		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatActivities).SetEventAction(ActDailyRouletteSpin).
			SetEventLabel(spin.ToString()));

		List<string> rouletteTypes = new List<string> ();
		rouletteTypes.Add (LabelRouletteAlien);
		rouletteTypes.Add (LabelRouletteCoins700);
		rouletteTypes.Add (LabelRouletteContinue1);
		rouletteTypes.Add (LabelRouletteCoins100);
		rouletteTypes.Add (LabelRouletteCoins300);
		rouletteTypes.Add (LabelRouletteContinue3);

		_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatActivities).SetEventAction(ActDailyRouletteResults).
			SetEventLabel(rouletteTypes[index]));
		logWeeklyActivityDailies (rouletteTypes[index]);

		if (index == 0) 
		{
			string alienName = "";

			// An alien value of -1 is reported with the 1500-coin label. Any other value is looked
			// up as an English alien name in SaveManager.
			if (alien == -1) 
			{
				alienName = LabelRouletteCoins1500;
			} 
			else 
			{
				alienName = SaveManager.Instance.GetEnglishName (alien);
			}

			_sdk.LogEvent(new EventHitBuilder().SetEventCategory(CatActivities).SetEventAction(ActAlienTickets).
				SetEventLabel(alienName));
		}

		Trace.Log ("[Analytics] " + CatActivities + " > " + ActDailyQuests + " > " + rouletteTypes[index]);
	}
		
}
