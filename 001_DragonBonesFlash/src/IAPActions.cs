/*
 * Static routines that apply purchased content to saved data; the bundle methods combine coins,
 * the story unlock, unit unlocks and upgrades.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPActions
{
	public static void BuyCoins(int amount)
	{
		SaveManager.Instance.AddCoins(amount);
	}

	public static void BuyStory()
	{
		// Sectors are saved and PlayerPrefs flushed right after the flag so the unlock is written
		// out at once.
		SaveManager.Instance.SetStoryPurchased(true);
		SagaMapManager.Instance.SaveSectors();
		PlayerPrefs.Save();
	}

	public static void BuyAliens(int[] indexes)
	{
		for(int i =0; i<indexes.Length; i++)
		{
			SaveManager.Instance.SetUnitUnlocked(indexes[i], true);
		}
	}

	public static void UpgradeAliens(int[] indexes)
	{
		for(int i =0; i<indexes.Length; i++)
		{
			// Five upgrades in each of slots 0 to 6 per unit: indexes {0,1} make 2 × 7 × 5 = 70
			// calls.
			for(int j =0; j<7; j++)
			{
				SaveManager.Instance.AddUpgradeForUnit(indexes[i], j);
				SaveManager.Instance.AddUpgradeForUnit(indexes[i], j);
				SaveManager.Instance.AddUpgradeForUnit(indexes[i], j);
				SaveManager.Instance.AddUpgradeForUnit(indexes[i], j);
				SaveManager.Instance.AddUpgradeForUnit(indexes[i], j);
			}
		}
	}

	public static void BuyBundle2()
	{
		BuyCoins(50000);
		BuyStory();
		BuyAliens(new int[] {0,1,2,3,4,5});
	}

	public static void BuyBundle3()
	{
		BuyCoins(50000);
		BuyStory();
		BuyAliens(new int[] {0,1,2,3,4,5});
		UpgradeAliens(new int[] {0,1,2,3,4,5});
	}

	public static void BuyBundle4()
	{
		BuyCoins(50000);
		BuyStory();
		// Unlocks units 0 to 11 but upgrades only 0 to 5.
		BuyAliens(new int[] {0,1,2,3,4,5,6,7,8,9,10,11});
		UpgradeAliens(new int[] {0,1,2,3,4,5});
	}
}
