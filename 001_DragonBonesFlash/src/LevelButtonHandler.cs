/*
 * Renders one level button on the map. UpdateStars shows the three star slots, resets them all to
 * empty and then fills as many as the level's star count, then enables the button. LockStars hides
 * the slots, shows the lock and disables the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButtonHandler : MonoBehaviour
{
	public int Sector = 0;
	public int Level = 0;

	void Start()
	{
	}

	void Update()
	{
	}

	public void UpdateStars()
	{
		// Sector and Level are 1-based, so Sector 2 and Level 5 read Sectors[1].levels[4].
		SagaMapManager.SectorData sec = SagaMapManager.Instance.Sectors [Sector - 1];
		SagaMapManager.LevelData lev = sec.levels [Level - 1];

		gameObject.transform.Find ("1").gameObject.SetActive (true);
		gameObject.transform.Find ("2").gameObject.SetActive (true);
		gameObject.transform.Find ("3").gameObject.SetActive (true);

		gameObject.transform.Find ("Lock").gameObject.SetActive (false);
		gameObject.transform.Find ("1").gameObject.GetComponent<Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Map/asset_star_empty");
		gameObject.transform.Find ("2").gameObject.GetComponent<Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Map/asset_star_empty");
		gameObject.transform.Find ("3").gameObject.GetComponent<Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Map/asset_star_empty");

		// Slots are named "1" to "3"; with a star count of 2, "1" and "2" become full and "3"
		// stays empty.
		for (int i=0; i<lev.stars; i++) {
			string id = "" + (i + 1);
			gameObject.transform.Find (id).gameObject.GetComponent<Image> ().sprite = AssetManager.Instance.LoadSprite ("UI/Map/asset_star_full");
		}

		gameObject.GetComponent<Button> ().interactable = true;
	}

	public void LockStars()
	{
		gameObject.transform.Find ("1").gameObject.SetActive (false);
		gameObject.transform.Find ("2").gameObject.SetActive (false);
		gameObject.transform.Find ("3").gameObject.SetActive (false);

		gameObject.transform.Find ("Lock").gameObject.SetActive (true);

		gameObject.GetComponent<Button> ().interactable = false;
	}
}
