using UnityEngine;
using System;
using System.Collections.Generic;

// DESC: The campaign map: its sectors and their levels, with unlocks, stars, scores and dialogs, saved
// with the game's other progress; sectors past the free ones open only once the story is bought
public class SagaMapManager
{
	public const int SECTOR_COUNT = 6;
	public const int LEVEL_COUNT = 11;
	public const int FREE_SECTORS = 1;

	private const string SECTOR_KEY = "SagaSector";
	private const string LAST_SECTOR_KEY = "SagaLastSector";
	private const string DIALOG_PORTRAIT = "UI/Dialog/alienguy_ex1";

	public struct LevelData
	{
		public int index;
		public bool unlocked;
		public int stars;
		public int score;
		public string dialogSpeaker;
		public string dialogText;

		public void setHighScore(int newScore)
		{
			if (newScore > score)
				score = newScore;
		}
	}

	public struct SectorData
	{
		public int index;
		public bool purchased;
		public bool unlocked;
		public bool didDialog;
		public int lastLevel;
		public string dialogSpeaker;
		public string dialogText;
		public List<LevelData> levels;
	}

	private static SagaMapManager _instance;

	public static SagaMapManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SagaMapManager();
				_instance.loadSectors();
			}
			return _instance;
		}
	}

	public List<SectorData> Sectors = new List<SectorData>();
	public int LastSector = 1;
	public bool TriggerEpilogue = false;
	public bool TriggerPostCredits = false;

	// A new map: the first sector open; every sector lists its first level, played once its sector is reached or bought
	public void ResetSectors()
	{
		Sectors = new List<SectorData>();
		for (int s = 1; s <= SECTOR_COUNT; s++)
		{
			SectorData sector = new SectorData();
			sector.index = s;
			sector.unlocked = s == 1;
			sector.lastLevel = 1;
			sector.levels = new List<LevelData>();
			for (int l = 1; l <= LEVEL_COUNT; l++)
			{
				LevelData level = new LevelData();
				level.index = l;
				level.unlocked = s == 1 && l == 1;
				sector.levels.Add(level);
			}
			Sectors.Add(sector);
		}
		LastSector = 1;
		initLevelDialogs();
	}

	// Opens every sector and level of the map
	public void UnlockSectors()
	{
		for (int s = 0; s < Sectors.Count; s++)
		{
			SectorData sector = Sectors[s];
			sector.unlocked = true;
			sector.lastLevel = LEVEL_COUNT;
			for (int l = 0; l < sector.levels.Count; l++)
			{
				LevelData level = sector.levels[l];
				level.unlocked = true;
				sector.levels[l] = level;
			}
			Sectors[s] = sector;
		}
		LastSector = Sectors.Count;
	}

	public void SaveSectors()
	{
		foreach (SectorData sector in Sectors)
		{
			string key = SECTOR_KEY + sector.index;
			DataMaskManager.SetEncryptedInt(key + "Purchased", sector.purchased ? 1 : 0);
			DataMaskManager.SetEncryptedInt(key + "Unlocked", sector.unlocked ? 1 : 0);
			DataMaskManager.SetEncryptedInt(key + "Dialog", sector.didDialog ? 1 : 0);
			DataMaskManager.SetEncryptedInt(key + "LastLevel", sector.lastLevel);
			foreach (LevelData level in sector.levels)
			{
				string levelKey = key + "L" + level.index;
				DataMaskManager.SetEncryptedInt(levelKey + "Unlocked", level.unlocked ? 1 : 0);
				DataMaskManager.SetEncryptedInt(levelKey + "Stars", level.stars);
				DataMaskManager.SetEncryptedInt(levelKey + "Score", level.score);
			}
		}
		DataMaskManager.SetEncryptedInt(LAST_SECTOR_KEY, LastSector);
		PlayerPrefs.Save();
	}

	private void loadSectors()
	{
		ResetSectors();
		for (int s = 0; s < Sectors.Count; s++)
		{
			SectorData sector = Sectors[s];
			string key = SECTOR_KEY + sector.index;
			sector.purchased = DataMaskManager.GetDecryptedInt(key + "Purchased", 0) == 1;
			sector.unlocked = DataMaskManager.GetDecryptedInt(key + "Unlocked", sector.unlocked ? 1 : 0) == 1;
			sector.didDialog = DataMaskManager.GetDecryptedInt(key + "Dialog", 0) == 1;
			sector.lastLevel = DataMaskManager.GetDecryptedInt(key + "LastLevel", sector.lastLevel);
			for (int l = 0; l < sector.levels.Count; l++)
			{
				LevelData level = sector.levels[l];
				string levelKey = key + "L" + level.index;
				level.unlocked = DataMaskManager.GetDecryptedInt(levelKey + "Unlocked", level.unlocked ? 1 : 0) == 1;
				level.stars = DataMaskManager.GetDecryptedInt(levelKey + "Stars", 0);
				level.score = DataMaskManager.GetDecryptedInt(levelKey + "Score", 0);
				sector.levels[l] = level;
			}
			Sectors[s] = sector;
		}
		LastSector = DataMaskManager.GetDecryptedInt(LAST_SECTOR_KEY, 1);
	}

	// The stars of the sector (counted from 0) over its levels, rounded down
	public int SectorAverageStars(int sector)
	{
		int total = 0;
		foreach (LevelData level in Sectors[sector].levels)
			total += level.stars;
		return total / Sectors[sector].levels.Count;
	}

	// The story purchase gate: a sector past the free ones opens only once the story or that sector is
	// bought; otherwise the purchase popup opens with the given callbacks
	public bool CheckPurchaseMap(Action purchased, Action failed, int sector)
	{
		if (sector <= FREE_SECTORS || SaveManager.Instance.GetStoryPurchased() || Sectors[sector - 1].purchased)
			return true;

		GameObject popup = (GameObject)UnityEngine.Object.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupPurchaseStory"), Vector3.zero, default(Quaternion));
		popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
		popup.GetComponent<PopupPurchaseStoryHandler>().SetCallBacks(purchased, failed, sector);
		return false;
	}

	// The dialog that opens each sector and level, in the current language, with the speaker's portrait
	public void initLevelDialogs()
	{
		for (int s = 0; s < Sectors.Count; s++)
		{
			SectorData sector = Sectors[s];
			sector.dialogSpeaker = DIALOG_PORTRAIT;
			sector.dialogText = LocalizableText.getLocalTextAt("sector" + sector.index + "_dialog");
			for (int l = 0; l < sector.levels.Count; l++)
			{
				LevelData level = sector.levels[l];
				level.dialogSpeaker = DIALOG_PORTRAIT;
				level.dialogText = LocalizableText.getLocalTextAt("s" + sector.index + "l" + level.index + "_dialog");
				sector.levels[l] = level;
			}
			Sectors[s] = sector;
		}
	}
}
