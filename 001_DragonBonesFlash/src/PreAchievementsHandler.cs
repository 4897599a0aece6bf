/*
 * Shows and hides the PreAchievements panel inside the shared CanvasTransition "Popup" root using
 * scale tweens. It hides the sibling panels first, and closing also resumes game time.
 */
using UnityEngine;

public class PreAchievementsHandler : MonoBehaviour 
{
	private GameObject _popup;
	private GamePauseHandler _pauseHandler;

	void Start()
	{
		_popup = GameObject.Find("CanvasTransition").transform.Find("Popup").gameObject;
		_pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();
	}

	void Update()
	{

	}

	/// <summary>
	/// Leaves this panel as the only active one among the named siblings, then grows it from zero
	/// scale over 0.15 seconds.
	/// </summary>
	public void OpenPopup()
	{
		_popup.transform.Find("PowerUpPopup").gameObject.SetActive(false);
		_popup.transform.Find("PausePopup").gameObject.SetActive(false);
		_popup.transform.Find("GameOverPopup").gameObject.SetActive(false);
		_popup.transform.Find("PreAchievements").gameObject.SetActive(true);

		_popup.SetActive(true);

		_popup.transform.Find("PreAchievements").gameObject.SetScale(0,0,0);
		LeanTween.scale(_popup.transform.Find("PreAchievements").gameObject, new Vector3(1,1,1), 0.15F);
	}

	public void ClosePopup()
	{
		// Time resumes immediately, before the 0.15-second shrink finishes and the panel and root
		// are deactivated.
		_pauseHandler.PauseGameTime(false);

		LeanTween.scale(_popup.transform.Find("PreAchievements").gameObject, new Vector3(0,0,0), 0.15F).setOnComplete(() => { 
			_popup.transform.Find("PreAchievements").gameObject.SetActive(false);
			_popup.SetActive(false);
		});
	}
}
