/*
 * Opens the level list for a sector once the purchase check passes. It records the sector, selects
 * its map node, and for each direct child of Levels either shows stars or locks the button,
 * depending on the sector's lastLevel. The first visit to a sector also flags that visit and saves
 * it, then shows the sector's dialog with input moved from the dialog root to its Box. LoadLevel
 * later starts a campaign game with the stored sector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectHandler : MonoBehaviour
{
	private SagaMapHandler _sagaMap = null;

	private int _sector = 0;
	private int _level = 0;

	private int _lastLevel = 1;

	private GameObject _spinner = null;

	void Start()
	{
		_sagaMap = GameObject.Find ("Map").GetComponent<SagaMapHandler> ();
	}

	void Update()
	{
	}

	void startSpinner()
	{
		_spinner = GameObject.Find ("Canvas").transform.Find ("Spinner").gameObject;
		_spinner.SetActive (true);
	}

	void endSpinner()
	{
		_spinner = GameObject.Find ("Canvas").transform.Find ("Spinner").gameObject;
		_spinner.SetActive (false);
	}

	public void PopUpLevels(int i)
	{
		if (!checkPurchasedReceipt (i)) {
			return;
		}

		UISelector.Instance.SelectOnPopup (gameObject, gameObject.transform.Find ("Levels/Level1").gameObject);

		_sector = i;
		gameObject.SetActive (true);

		// Levels numbered at or below _lastLevel are playable; with lastLevel 3, Level1 to Level3
		// show stars and Level4 onward are locked.
		_lastLevel = SagaMapManager.Instance.Sectors[i-1].lastLevel;

		// This covers the case where PopUpLevels runs before Start has filled _sagaMap.
		if (_sagaMap == null) {
			_sagaMap = GameObject.Find ("Map").GetComponent<SagaMapHandler> ();
		}

		_sagaMap.SelectNode (i);

		Transform[] levelButs = gameObject.transform.Find("Levels").gameObject.GetComponentsInChildren<Transform> ();
		foreach (Transform butt in levelButs) {
			// GetComponentsInChildren also returns Levels itself and deeper descendants, so only
			// direct children are treated as buttons.
			if (butt.parent == gameObject.transform.Find ("Levels")) {
				LevelButtonHandler lBut = butt.gameObject.GetComponent<LevelButtonHandler> ();
				if (lBut != null) {
					lBut.Sector = _sector;

					// Child names are expected to be "Level" plus a number, so "Level7" yields 7;
					// a name in any other form makes Int32.Parse throw.
					string id = butt.gameObject.name.Substring (5);
					if (Int32.Parse (id) <= _lastLevel)
						lBut.UpdateStars ();
					else
						lBut.LockStars ();
				}
			}
		}

		if (!SagaMapManager.Instance.Sectors [i - 1].didDialog) {
			// The entry is copied, flagged and stored back before SaveSectors, so the saved data
			// marks the dialog as done and it appears only on the first visit.
			SagaMapManager.SectorData tempSector = SagaMapManager.Instance.Sectors [i - 1];
			tempSector.didDialog = true;
			SagaMapManager.Instance.Sectors [i - 1] = tempSector;
			SagaMapManager.Instance.SaveSectors ();

			DialogBoxHandler dialog = DialogManager.Instance.CreateDialog (GameObject.Find ("CanvasDialog"), SagaMapManager.Instance.Sectors [i - 1].dialogSpeaker, SagaMapManager.Instance.Sectors [i - 1].dialogText);

			// Click handling and raycasts on the dialog root are turned off, so only the Box child
			// responds to input.
			dialog.gameObject.GetComponent<GenericButton> ().enabled = false;
			dialog.gameObject.GetComponent<Button> ().interactable = false;
			dialog.gameObject.GetComponent<Image> ().raycastTarget = false;

			dialog.gameObject.transform.Find ("Box").gameObject.GetComponent<Button> ().interactable = true;
			dialog.gameObject.transform.Find ("Box").gameObject.AddComponent<GenericButton> ();
		}
	}

	public void PopDown()
	{
		UISelector.Instance.ReselectOnClose (gameObject);

		gameObject.SetActive (false);
	}

	public void LoadLevel(int level)
	{
		_level = level;
		GameManager.Instance.StartNewCampaignGame (_sector, _level);
	}

	bool checkPurchasedReceipt(int nextSector)
	{
		// A false result makes PopUpLevels return without opening; purchasedStory and
		// purchaseFailed are passed as callbacks, and both hide the spinner.
		return SagaMapManager.Instance.CheckPurchaseMap (purchasedStory, purchaseFailed, nextSector);
	}

	void buyStory()
	{
		startSpinner ();
	}

	void purchasedStory()
	{
		endSpinner ();
	}

	void purchaseFailed()
	{
		endSpinner ();
	}
}
