/*
 * Shows a button that grants a coin boost after a rewarded video, or the active-boost text while a
 * boost is running. Start asks DailyManager whether the boost is in its reset state: if not, it
 * goes straight to setActiveState, otherwise Update polls for a ready video on a frame counter and
 * arms the button with the notification icon. A tap on the armed button pauses game time and plays
 * the ad; on success adWatchSuccess resets the boost, shows a popup that resumes the game and
 * switches to the active text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyBoostHandler : MonoBehaviour 
{
	private bool _inMainMenu;
	private bool _hasNotif = false; 
	/// <summary>
	/// Frames before the first video check; later checks come every 180 frames, and an ad attempt
	/// pushes the next one to 300.
	/// </summary>
	private int _counter = 150; 


	void Start() 
	{
		// The scene name decides whether the button is hidden when active and whether it pops in
		// when inactive.
		_inMainMenu = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu";
		_hasNotif = false;
		
		if(!DailyManager.Instance.GetGameBoostWillReset())
		{
			setActiveState();
			Debug.Log ("BOOST ACTIVE " + DailyManager.Instance.GetRemainingGameBoosts());
		} else {
			Debug.Log ("BOOST INACTIVE " + DailyManager.Instance.GetRemainingGameBoosts());

			if(!_inMainMenu)
			{
                // Outside the main menu the inactive button grows from zero to full size over one
                // second.
                GOMacros.SetScale(gameObject, 0f,0f,0f);
				LeanTween.scale(gameObject.transform.GetComponent<RectTransform>(), new Vector3(1f,1f,1f), 1f);
			}
		}
	}

	private void setActiveState()
	{
        // Outside the main menu the button is hidden while a boost is active.
        if (!_inMainMenu)
        {
            gameObject.SetActive(false);
        }

		// The text and button changes run after a 0.032-second delay rather than at once.
		LeanTween.delayedCall(gameObject, 0.032f,()=>
		{
            // English gets built-in wording with a singular when exactly one game remains, e.g.
            // "For the next 1 Game"; other languages join two localized pieces around the count.
            String plural = " Games";
            if (DailyManager.Instance.GetRemainingGameBoosts() == 1)
                plural = " Game";

            if (LocalizableText.getCurrentLanguage() == SystemLanguage.English.ToString())
            {
			    gameObject.GetComponentInChildren<Text>(true).text = LocalizableText.getLocalTextAt("button_coinboost") + 
  								 "\n" + "For the next " + DailyManager.Instance.GetRemainingGameBoosts() + plural;
            } else
            {
			    gameObject.GetComponentInChildren<Text>(true).text = LocalizableText.getLocalTextAt("button_coinboost") + 
		  								 "\n" + LocalizableText.getLocalTextAt("button_boost_active1")+ DailyManager.Instance.GetRemainingGameBoosts() + 
		  								 LocalizableText.getLocalTextAt("button_boost_active2");
            }
			

			gameObject.GetComponent<Button>().interactable = false;
			Destroy(gameObject.GetComponent<GenericButton>());
			Destroy(gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>());
			gameObject.GetComponent<NotifIconHandler>().RemoveIcon();

		});
	}

	void Update()
	{
		_counter--;

		// Polls only while unarmed and while the boost is in its reset state; the counter is reset
		// only inside this branch, so once it runs out the check repeats each frame until both
		// hold.
		if (_counter <= 0 && !_hasNotif && DailyManager.Instance.GetGameBoostWillReset())
		{
			_counter = 180;
			checkVideoAvailable();
		}
	}

	void checkVideoAvailable()
	{
		if(gameObject.GetComponent<AppAds>().IsVideoReady() && !_hasNotif)
		{
			_hasNotif = true;
			gameObject.GetComponent<NotifIconHandler>().AddIcon();
		}
	}

	public void DoActivateBoost()
	{
		if(_hasNotif)
		{
			gameObject.GetComponent<AppAds>().ShowVideoAd(adWatchSuccess, 2);
			gameObject.GetComponent<NotifIconHandler>().RemoveIcon();

			_hasNotif = false;
			_counter = 300;

			// Closes the popup when this button sits on one.
			if(gameObject.GetComponent<PopupConfirmHandler>())
			{
				gameObject.GetComponent<PopupConfirmHandler>().ClosePopup();
			}

            // Game time stays paused during the ad when a pause handler exists; the success
            // popup's callbacks resume it through unpause.
            if(GamePauseHandler.Instance != null)
            {
                GamePauseHandler.Instance.PauseGameTime(true);
                GamePauseHandler.Instance.WillWatchAd(true);
            }
		} else {
			GameObject _popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
			_popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			_popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_noads_title"), LocalizableText.getLocalTextAt("popup_noads_mes"));
			_popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
			AnalyticsManager.Instance.LogFailedAds(AnalyticsManager.CatBoostAds, "Unity");

			FeedbackManager.Instance.NotifWarning();
		}
	}

	private void adWatchSuccess(bool didSucceed)
	{
		if(didSucceed)
		{
			Trace.Log("[AdHandler] REWARD SUCCESS");

			GameObject _popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
			_popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			_popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_boost_title"), LocalizableText.getLocalTextAt("popup_boost_mes"));
			_popup.GetComponent<PopupConfirmHandler>().SetCallBacks(unpause, unpause);

			// The reset comes before setActiveState so the text it builds reads the boost count
			// after the reset.
			DailyManager.Instance.ResetGameBoost();
			AnalyticsManager.Instance.LogBoostTime(DailyManager.Instance.GetGameBoostHour());
			setActiveState();

			FeedbackManager.Instance.NotifSuccess();
		} else
		{
			Trace.Log("[AdHandler] REWARD FAILED");
		}

		gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
		_hasNotif = false;
		_counter = 300;
	}

    private void unpause()
    {
        if(GamePauseHandler.Instance != null)
        {
            GamePauseHandler.Instance.PauseGameTime(false);
        }
    }
}
