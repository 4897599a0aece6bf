/*
 * Drives the story map screen. Start reads the last reached sector. It may queue the intro movie,
 * which chains into the controls popup and then the tutorial scene, or the epilogue movie. It then
 * asks DailyManager for the daily quests popup. A coroutine waits for the end of the frame,
 * highlights the current sector and styles each map node by its unlock, purchase and availability
 * state. Sector numbers are 1-based throughout, while MapNodes and Sectors are indexed from 0. The
 * remaining public methods change sector progress, save it, and in two cases reload the map scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SagaMapHandler : MonoBehaviour {

	/// <summary>
	/// One node per sector, in sector order, assigned in the scene; node i stands for sector i+1.
	/// </summary>
	public List<GameObject> MapNodes = new List<GameObject>();

	private int _lastSector = 1;

	void Awake () {

	}

	void Start () {
		_lastSector = SagaMapManager.Instance.LastSector;
		StartCoroutine(afterStart());

		// The intro plays only while sector 1's dialog is unseen and the first tutorial has not
		// run; closing it opens the controls popup.
		if (!SagaMapManager.Instance.Sectors[0].didDialog && !GameManager.Instance.FirstTutorial) {
			GameObject intro = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupMovie/0_Intro"));
			intro.GetComponent<PopupMovieHandler>().SetCloseCallback(doTutorialPopup);
			intro.transform.SetParent(GameObject.Find("Canvas").transform);
			intro.SetScale(1f, 1f, 1f);
		}

		if (SagaMapManager.Instance.TriggerEpilogue) {
			GameObject epilogue = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupMovie/6_End"));
			epilogue.transform.SetParent(GameObject.Find("Canvas").transform);
			epilogue.SetScale(1f, 1f, 1f);
		}

		DailyManager.Instance.PopupDailyQuests(false);
	}

	private void doTutorialPopup () {
		GameObject instance = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupControls"), Vector3.zero, new Quaternion());
		instance.name = "PopupControls";
		instance.transform.SetParent (GameObject.Find ("CanvasTransition").transform, false);
		// Confirming the controls choice starts the tutorial; turning off cancel-out disables the
		// backdrop button.
		instance.GetComponent<PopupConfirmHandler> ().SetCallBacks (doTutorial, null);
		instance.GetComponent<PopupConfirmHandler> ().SetCancelOut (false);
	}

	private void doTutorial () {
		// The tutorial scene is loaded with endless mode set and FirstTutorial marked, which also
		// stops the intro from showing again.
		GameManager.Instance.Mode = GameMode.ENDLESS;
		GameManager.Instance.FirstTutorial = true;

		GameObject.Find("Main Camera").GetComponent<UISceneHandler>().LoadNewSceneWithTransition("Tutorial");
	}

	IEnumerator afterStart () {

		// The node setup waits until the end of the frame before running.
		yield return new WaitForEndOfFrame();

		SelectNode(_lastSector);

		Debug.Log("Last Sector " + _lastSector);

		for (int i = 0; i < MapNodes.Count; i++) {
			Debug.Log("Visit Node " + i);
			bool hasReceipt = SaveManager.Instance.GetStoryPurchased();
			bool isPurchased = SagaMapManager.Instance.Sectors[i].purchased;
			// A node is unlocked when its sector is before the last reached sector, when the story
			// purchase exists, or when that sector was bought. With _lastSector 3, nodes 0 to 2
			// qualify on position alone.
			if (i < _lastSector || hasReceipt || isPurchased)
			{
				MapNodes[i].GetComponent<MapNodeHandler>().VisitedDots();
				MapNodes[i].transform.Find("Stars").gameObject.SetActive(true);
				// All three stars are reset to empty first, then filled up to the sector's
				// average. An average of 2 fills stars "1" and "2" and leaves "3" empty.
				MapNodes[i].transform.Find("Stars").Find("1").gameObject.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Map/icon_star_sml_empty");
				MapNodes[i].transform.Find("Stars").Find("2").gameObject.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Map/icon_star_sml_empty");
				MapNodes[i].transform.Find("Stars").Find("3").gameObject.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Map/icon_star_sml_empty");
				for (int star = 0; star < SagaMapManager.Instance.SectorAverageStars(i); star++)
				{
					string starCount = (star + 1).ToString();
					MapNodes[i].transform.Find("Stars").Find(starCount).gameObject.GetComponent<Image>().sprite = AssetManager.Instance.LoadSprite("UI/Map/icon_star_sml_full");
				}
				MapNodes[i].transform.Find("Image").gameObject.GetComponent<Image>().color = Color.white;
				MapNodes[i].GetComponent<Button>().interactable = true;
			} else {
				MapNodes[i].GetComponent<MapNodeHandler>().StopDots();
				MapNodes[i].transform.Find("Stars").gameObject.SetActive(false);
				MapNodes[i].transform.Find("Image").gameObject.GetComponent<Image>().color = new Color(0.33f, 0.33f, 0.33f);
				MapNodes[i].GetComponent<Button>().interactable = false;
			}
			// This check runs after the unlock styling, so an unavailable sector ends up darkened
			// and inactive even when it counted as unlocked above.
			if (!SaveManager.SectorAvailable(i + 1)) {
				MapNodes[i].GetComponent<GenericButton>().RemoveTriggers();
				MapNodes[i].GetComponent<MapNodeHandler>().StopDots();
				MapNodes[i].transform.Find("Stars").gameObject.SetActive(false);
				MapNodes[i].transform.Find("Image").gameObject.GetComponent<Image>().color = new Color(0.05f, 0.05f, 0.05f);
				MapNodes[i].GetComponent<Button>().interactable = false;
			}
			// With _lastSector 3, node 2 (the current sector) has its dots stopped, and node 1 has
			// its dots stopped and then animated again, running the trail from the previous
			// sector.
			if (i == _lastSector-1) {
				MapNodes[i].GetComponent<MapNodeHandler>().StopDots();
			}
			if (i == _lastSector-2) {
				MapNodes[i].GetComponent<MapNodeHandler>().StopDots();
				MapNodes[i].GetComponent<MapNodeHandler>().AnimateDots();
			}
		}
	}

	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Takes a 1-based sector number and shows "Ring" and "Glow" only on node i-1, turning them off
	/// on every other node.
	/// </summary>
	public void SelectNode(int i) {
		for (int node = 0; node < MapNodes.Count; node++) {
			if (node == i-1) {
				MapNodes[node].transform.Find("Ring").gameObject.SetActive(true);
				MapNodes[node].transform.Find("Glow").gameObject.SetActive(true);
			} else {
				MapNodes[node].transform.Find("Ring").gameObject.SetActive(false);
				MapNodes[node].transform.Find("Glow").gameObject.SetActive(false);
			}
		}
	}

	public void UnlockMap () {
		SagaMapManager.Instance.UnlockSectors();
		SagaMapManager.Instance.SaveSectors();
		// Reloading the scene redraws every node from the saved sector state.
		SceneManager.LoadScene("AgentAliens/MapScreen");
	}

	public void ResetMap () {
		SagaMapManager.Instance.ResetSectors();
		SagaMapManager.Instance.SaveSectors();
		SceneManager.LoadScene("AgentAliens/MapScreen");
	}

	/// <summary>
	/// Unlocks the level after the last reached one in the current sector. Once the sector's levels
	/// are used up, it opens level 1 of the next sector instead, unless this is the last sector.
	/// Progress is saved in every case.
	/// </summary>
	public void AdvanceLevel () {
		int id = SagaMapManager.Instance.LastSector;
		// id is 1-based, so Sectors[id-1] is the current sector.
		int nextLevel = SagaMapManager.Instance.Sectors[id-1].lastLevel + 1;
		if (nextLevel <= SagaMapManager.LEVEL_COUNT) {
			SagaMapManager.SectorData changedSector = SagaMapManager.Instance.Sectors[id-1];
			SagaMapManager.LevelData changedLevel = changedSector.levels[nextLevel-1];

			// The unlock is logged only the first time the level becomes unlocked.
			if (!changedLevel.unlocked)
			{
				AnalyticsService.Manager.LogCampaignUnlock(id, nextLevel);
			}

			changedLevel.unlocked = true;
			if (nextLevel > changedSector.lastLevel) {
				changedSector.lastLevel = nextLevel;
			}
			// The updated level and sector are assigned back into their lists so the changes are
			// stored.
			changedSector.levels[nextLevel-1] = changedLevel;
			SagaMapManager.Instance.Sectors[id-1] = changedSector;
		}
		if (nextLevel > SagaMapManager.LEVEL_COUNT && id != SagaMapManager.SECTOR_COUNT) {
			nextLevel = 1;
			// arrayId takes id before the increment, which is the 0-based index of the next
			// sector. From sector 2, arrayId is 2 (sector 3) and id becomes 3.
			int arrayId = id++;
			SagaMapManager.SectorData changedSector = SagaMapManager.Instance.Sectors[arrayId];
			SagaMapManager.LevelData changedLevel = changedSector.levels[nextLevel-1];
			if (!changedLevel.unlocked) {
				changedLevel.unlocked = true;
                changedSector.lastLevel = nextLevel;
                changedSector.unlocked = true;
                changedSector.unlocked = true;
            }
			// LastSector only moves forward, so replaying an earlier sector never lowers it.
			if (SagaMapManager.Instance.LastSector < id) {
				SagaMapManager.Instance.LastSector = id;
			}
			changedSector.levels[nextLevel-1] = changedLevel;
			SagaMapManager.Instance.Sectors[arrayId] = changedSector;
		}

		SagaMapManager.Instance.SaveSectors();
	}
}
