/*
 * Drives a button that lets the player watch a rewarded video to spin the roulette, switching
 * between an armed state and a waiting state with a countdown. Update polls DailyManager's
 * remaining time on a frame counter and arms the button through checkVideoAvailable and
 * setActiveState once time is up and a video is ready. A tap on the armed button plays the ad, and
 * adWatchSuccess records the spin and goes back to waiting, where the timer coroutine counts down
 * once per second. The _hasNotif flag links these steps: it gates arming, the ad request and which
 * polling branch Update takes.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AdRoulette : MonoBehaviour {
	private bool _isWaiting = false;
	/// <summary>
	/// True only while the button is armed with its icon shown; DoActivateRoulette plays an ad only
	/// when this is set.
	/// </summary>
	private bool _hasNotif = false;

	/// <summary>
	/// Frames until the next poll of DailyManager; the first poll comes after 120 frames and later
	/// ones every 600.
	/// </summary>
	private int _counter = 120;
	private TimeSpan _localTime;
    /// <summary>
    /// Static, so a successful spin on any AdRoulette instance reaches all of them; Update then
    /// moves each instance whose timer has not run into the waiting state.
    /// </summary>
    private static bool DidSpin;
    private bool _didRunTimer;

	// Use this for initialization
	void Start()
	{
		_hasNotif = false;
		_localTime = DailyManager.Instance.RouletteTimeLeft();
        gameObject.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("roulette_active")+"\n"+DailyManager.Instance.CurrentRoulette+"/3";

		if(DailyManager.Instance.RouletteTimeLeft().Ticks > 0)
			setWaitingState();

        DidSpin = false;
        _didRunTimer = false;
    }

	IEnumerator timer()
	{
		// StartCoroutine runs this up to the first yield at once, so the flag is set before
		// setWaitingState returns, which keeps Update from calling setWaitingState again on every
		// frame.
		_didRunTimer = true;
		while (_localTime.Ticks > 0)
		{
			// Only a sub-second remainder reaches this with Ticks still above zero; a count that
			// lands on exactly zero leaves the loop instead, and Update's next poll then arms the
			// button.
			if(_localTime.Hours <= 0 && _localTime.Minutes <= 0 && _localTime.Seconds <= 0 && DailyManager.Instance.RouletteTimeLeft().Ticks == 0)
			{
				checkVideoAvailable();
				setActiveState();
				break;
			}
			_localTime = _localTime.Add(new TimeSpan(0,0,-1));

			// Hours unpadded, minutes and seconds two digits: 1 h 5 min 3 s shows as "1:05:03".
			string _timeText = _localTime.Hours.ToString()+":"+_localTime.Minutes.ToString("D2")+":"+_localTime.Seconds.ToString("D2");
	        gameObject.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("roulette_waiting")+"\n"+_timeText;
			yield return new WaitForSeconds(1);
		}

	}

	// Update is called once per frame
	void Update()
	{
		_counter--;

		if (_counter <= 0 && !_hasNotif)
		{
			_localTime = DailyManager.Instance.RouletteTimeLeft();
			if (_localTime.Ticks == 0 && !_hasNotif)
			{
				checkVideoAvailable();
			}
			_counter = 600;
		} else if(_counter <= 0)
		{
			_localTime = DailyManager.Instance.RouletteTimeLeft();
			if(_localTime.Ticks > 0)
				setWaitingState();
			_counter = 600;
		}

        if (DidSpin && !_didRunTimer)
        {
            setWaitingState();
        }
    }

	void checkVideoAvailable()
	{
		if(gameObject.GetComponent<AppAds>().IsVideoReady() && !_hasNotif)
		{
			setActiveState();
		}
	}

	void setActiveState()
	{
		// Arming needs all three: not already armed, at least one spin left and a ready video; the
		// text and GenericButton below are refreshed even when arming is refused.
		if(!_hasNotif && DailyManager.Instance.CurrentRoulette > 0 && gameObject.GetComponent<AppAds>().IsVideoReady())
		{
			_hasNotif = true;
			gameObject.GetComponent<NotifIconHandler>().AddIcon();
			gameObject.GetComponent<Button>().interactable = true;
		}

		gameObject.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("roulette_active")+"\n"+DailyManager.Instance.CurrentRoulette+"/3";

		if(gameObject.GetComponent<GenericButton>() == null)
			gameObject.AddComponent<GenericButton>();

	}

	void setWaitingState()
	{
		_hasNotif = false;
		gameObject.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("roulette_active")+"\n"+DailyManager.Instance.CurrentRoulette+"/3";

        gameObject.GetComponent<Button>().interactable = false;
		Destroy(gameObject.GetComponent<GenericButton>());
		Destroy(gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>());
		gameObject.GetComponent<NotifIconHandler>().RemoveIcon();

		_localTime = DailyManager.Instance.RouletteTimeLeft();
        // With no time left on record, the display falls back to four hours.
        if (_localTime.Ticks == 0)
            _localTime = new TimeSpan(4,0,0);

		string _timeText = _localTime.Hours.ToString()+":"+_localTime.Minutes.ToString("D2")+":"+_localTime.Seconds.ToString("D2");
		gameObject.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("roulette_waiting") + "\n"+_timeText;

		StartCoroutine(timer());
	}

	public void DoActivateRoulette()
	{
		if(_hasNotif)
		{
			gameObject.GetComponent<AppAds>().ShowVideoAd(adWatchSuccess, 3);
            gameObject.GetComponent<NotifIconHandler>().RemoveIcon();

			// Disarming here means a second tap before the ad callback falls into the popup
			// branches instead of requesting another ad.
			_hasNotif = false;
			_counter = 600;
		} else if(DailyManager.Instance.CurrentRoulette == 0)
		{
			GameObject _popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), new Vector3(0,0,-40), new Quaternion());
			_popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			_popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("roulette_no_spins"), LocalizableText.getLocalTextAt("roulette_no_spins_mes"));
			_popup.GetComponent<PopupConfirmHandler>().SetCancelOut(true);
			_popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
			FeedbackManager.Instance.NotifWarning();
		} else {
			// Spins remain but no ad is armed: tell the player no ads are available and log the
			// failure.
			GameObject _popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
			_popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			_popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("popup_noads_title"), LocalizableText.getLocalTextAt("popup_noads_mes"));
			_popup.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
			AnalyticsManager.Instance.LogFailedAds(AnalyticsManager.CatButtonAds + " " + 0, "Unity");

			FeedbackManager.Instance.NotifWarning();
		}
	}

	private void adWatchSuccess(bool didSucceed)
	{
		if(didSucceed)
		{
			Trace.Log("[AdHandler] REWARD SUCCESS");

			DailyManager.Instance.RouletteShow();

			FeedbackManager.Instance.NotifSuccess();
			setWaitingState();

            // Set after setWaitingState so other instances follow this one into waiting on their
            // next Update.
            DidSpin = true;
		} else
		{
			Trace.Log("[AdHandler] REWARD FAILED");
		}

        // Both outcomes disarm the button and restart the 600-frame poll.
        gameObject.GetComponent<NotifIconHandler>().RemoveIcon();
		_hasNotif = false;
		_counter = 600;
	}

	public bool IsReady()
	{
		return _hasNotif;
	}
}
