/*
 * Tracks progress on seven fixed achievements, each with ascending tier thresholds. The singleton
 * is built on first access, and init reads each achievement's stored progress from SaveManager.
 * AddAchievementCounter raises one counter, stores it straight away and reports it to
 * GamesServicesManager. SaveAchievements writes every counter and then flushes PlayerPrefs.
 * UpdatePrefab fills a list slot using localized text looked up by the lower-cased id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// DESC: The game's achievements: each counts progress towards its tiers, kept through SaveManager and
// reported to the games services
public class AchievementManager
{
	public const string ACHIEVEMENT_ELIMINATE = "ACHIEVEMENT_ELIMINATE";
	public const string ACHIEVEMENT_CIVILIANS = "ACHIEVEMENT_CIVILIANS";
	public const string ACHIEVEMENT_OBJECTS = "ACHIEVEMENT_OBJECTS";
	public const string ACHIEVEMENT_UPGRADES = "ACHIEVEMENT_UPGRADES";
	public const string ACHIEVEMENT_MODS = "ACHIEVEMENT_MODS";
	public const string ACHIEVEMENT_STAGES = "ACHIEVEMENT_STAGES";
	public const string ACHIEVEMENT_BOSSES = "ACHIEVEMENT_BOSSES";

	public class AchievementData
	{
		public string id;
		public bool hidden;
		public int progress;
		public List<int> tiers;

		public AchievementData(string id, bool hidden, params int[] tiers)
		{
			this.id = id;
			this.hidden = hidden;
			this.tiers = new List<int>(tiers);
		}

		// The first tier not reached yet, or the last one once all are
		public int nearestTier()
		{
			// With tiers 100, 500 and 1000, a progress of 620 returns 1000. At 1200 every tier has
			// been passed, so the last one, 1000, is returned. There must be at least one tier.
			foreach (int tier in tiers)
			{
				if (progress < tier) return tier;
			}
			return tiers[tiers.Count - 1];
		}
	}

	private static AchievementManager _instance;

	public static AchievementManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AchievementManager();
				// init runs only once, on the first read of Instance, and SaveManager.Instance
				// must be usable at that point.
				_instance.init();
			}
			return _instance;
		}
	}

	private Dictionary<string, AchievementData> _achievements;

	public void init()
	{
		_achievements = new Dictionary<string, AchievementData>();
		add(new AchievementData(ACHIEVEMENT_ELIMINATE, false, 100, 500, 1000));
		add(new AchievementData(ACHIEVEMENT_CIVILIANS, false, 25, 100, 250));
		add(new AchievementData(ACHIEVEMENT_OBJECTS, false, 100, 500, 1000));
		add(new AchievementData(ACHIEVEMENT_UPGRADES, false, 10, 50, 100));
		add(new AchievementData(ACHIEVEMENT_MODS, false, 10, 50, 100));
		add(new AchievementData(ACHIEVEMENT_STAGES, false, 10, 50, 100));
		add(new AchievementData(ACHIEVEMENT_BOSSES, true, 5, 25, 50));
	}

	private void add(AchievementData data)
	{
		data.progress = SaveManager.Instance.LoadAchievementProgress(data.id);
		// Dictionary.Add throws on a repeated id, so init must register each id once.
		_achievements.Add(data.id, data);
	}

	public IDictionary<string, AchievementData> GetAchievements()
	{
		return _achievements;
	}

	public void AddAchievementCounter(string id, int count)
	{
		AchievementData data;
		// Ids not registered in init are ignored: nothing is saved or reported.
		if (!_achievements.TryGetValue(id, out data)) return;
		data.progress += count;
		SaveManager.Instance.SaveAchievementProgress(id, data.progress);
		GamesServicesManager.Instance.IncrementAchievement(id);
	}

	public void SaveAchievements()
	{
		foreach (AchievementData data in _achievements.Values)
			SaveManager.Instance.SaveAchievementProgress(data.id, data.progress);
		PlayerPrefs.Save();
	}

	// Fills one slot of the achievements list: its name, description and progress towards the next tier
	public void UpdatePrefab(GameObject slot, string id)
	{
		// The indexer throws for an id init did not register, unlike the TryGetValue check in
		// AddAchievementCounter.
		AchievementData data = _achievements[id];
		setText(slot, "Name", LocalizableText.getLocalTextAt(id.ToLower()));
		setText(slot, "Description", LocalizableText.getLocalTextAt(id.ToLower() + "_desc"));
		// The shown count is capped at the tier, so progress 1200 reads "1000/1000" and progress
		// 620 reads "620/1000".
		setText(slot, "Progress", Mathf.Min(data.progress, data.nearestTier()) + "/" + data.nearestTier());
	}

	private void setText(GameObject slot, string child, string text)
	{
		// Find searches direct children by name; if the child or its Text is missing, the slot is
		// left unchanged.
		Transform t = slot.transform.Find(child);
		if (t != null && t.GetComponent<Text>() != null)
			t.GetComponent<Text>().text = text;
	}
}
