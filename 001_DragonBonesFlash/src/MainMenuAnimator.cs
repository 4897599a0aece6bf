/*
 * Animates the main menu on load, then decides which single startup popup, if any, to show. Awake
 * slides the side panes and characters in, adds pulsing glows to six buttons and checks daily
 * resets. Start sets endless mode, may add the end-credits movie, and one second later runs
 * updateLogin. updateLogin walks a fixed priority chain of ads, what's new, daily login, news feed
 * and roulette, and _didPopup stops the later steps once one of them is shown. The static flags
 * outlive this component, so the roulette and ads popups each appear at most once while the
 * process runs.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuAnimator : MonoBehaviour
{
	/// <summary>
	/// These are static, so their values survive scene reloads and new instances of the menu.
	/// </summary>
	static bool DidRoulettePopup = false;
	static bool DidAdsPopup = false;

	private bool _didPopup;

	void Awake()
	{
		moveChars();
		movePanes();
		buttonGlows();
		DailyManager.Instance.CheckDailyResets();
	}

	void Start()
	{
		GameManager.Instance.Mode = GameMode.ENDLESS;

		if (SagaMapManager.Instance.TriggerPostCredits)
		{
			GameObject credits = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupMovie/7_EndCreds"));
			credits.transform.SetParent(GameObject.Find("Canvas").transform);
			credits.SetScale(1f, 1f, 1f);
		}

		LeanTween.delayedCall(gameObject, 1f, ()=>{
			updateLogin ();
		});
	}

	void Update()
	{
	}

	void buttonGlows()
	{
		List<GameObject> buttons = new List<GameObject>
		{
			gameObject.transform.Find("Left").Find("Story").gameObject,
			gameObject.transform.Find("Left").Find("Modes").gameObject,
			gameObject.transform.Find("Left").Find("Achievements").gameObject,
			gameObject.transform.Find("Right").Find("Tutorial").gameObject,
			gameObject.transform.Find("Right").Find("Activities").gameObject,
			gameObject.transform.Find("Right").Find("About").gameObject,
		};

		foreach (GameObject button in buttons)
		{
			// Each glow is a transparent child Image that copies the button's sprite and uses a
			// hex material. Its alpha then cycles from 0 to 0.8 and back, taking 2 s each way,
			// without end.
			var glow = new GameObject();
			glow.transform.SetParent(button.gameObject.transform);
			glow.AddComponent<Image>();
			glow.name = "Glow";
			glow.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			glow.GetComponent<Image>().sprite = button.GetComponent<Image>().sprite;
			glow.SetScale(1f, 1f, 1f);
			glow.GetComponent<Image>().SetNativeSize();
			glow.GetComponent<Image>().material = AssetManager.Instance.LoadMaterial("Particles/buttonHexes");
			glow.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);

			// Both delegates are declared before they are assigned, so each lambda can capture the
			// other variable. By the time up first runs, down already holds the real fade-out,
			// which gives an endless back-and-forth.
			Action up = () => {};
			Action down = () => {};

			up = () => {
				LeanTween.alpha(glow.GetComponent<RectTransform>(), 0.8f, 2f).setOnComplete(down);
			};

			down = () => {
				LeanTween.alpha(glow.GetComponent<RectTransform>(), 0f, 2f).setOnComplete(up);
			};

			up();
		}
	}

	void movePanes()
	{
		Transform leftTrans = gameObject.transform.Find("Left");
		Vector2 leftTargPos = leftTrans.GetComponent<RectTransform>().anchoredPosition;
		// Each pane starts 500 units outside its layout position and tweens back over 0.5 s after
		// a 0.3 s delay.
		leftTrans.GetComponent<RectTransform>().anchoredPosition = leftTargPos + new Vector2(-500f, 0f);
		LeanTween.move(leftTrans.GetComponent<RectTransform>(), leftTargPos, 0.5f).setDelay(0.3f);

		Transform rightTrans = gameObject.transform.Find("Right");
		Vector2 rightTargPos = rightTrans.GetComponent<RectTransform>().anchoredPosition;
		rightTrans.GetComponent<RectTransform>().anchoredPosition = rightTargPos + new Vector2(500f, 0f);
		LeanTween.move(rightTrans.GetComponent<RectTransform>(), rightTargPos, 0.5f).setDelay(0.3f);
	}

	void moveChars()
	{
		List<GameObject> chars = new List<GameObject>
		{
			gameObject.transform.Find("Center").Find("Ehdi").gameObject,
			gameObject.transform.Find("Center").Find("Raffa").gameObject,
			gameObject.transform.Find("Center").Find("Queen").gameObject,
			gameObject.transform.Find("Center").Find("Lucy").gameObject,
			gameObject.transform.Find("Center").Find("Matta").gameObject,
			gameObject.transform.Find("Center").Find("Ballsy").gameObject,
		};
		List<Vector3> targs = new List<Vector3>();

		foreach (GameObject c in chars)
		{
			var targPos = c.GetComponent<RectTransform>().anchoredPosition;
			targs.Add(targPos);

			c.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			// A random delay between 0.6 and 1.2 s staggers the characters.
			float waitTime = UnityEngine.Random.Range(0.3f, 0.9f) + 0.3f;

			// Each character starts fully transparent, turns opaque black over 0.2 s and then
			// white 0.2 s later. Meanwhile it moves from the centre to its stored position with an
			// elastic ease over 0.8 s.
			c.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
			LeanTween.color(c.GetComponent<RectTransform>(), Color.black, 0.2f).setDelay(waitTime);
			LeanTween.color(c.GetComponent<RectTransform>(), Color.white, 0.2f).setDelay(waitTime+0.2f);

			// Hover behaviour is attached only after the entrance move has completed.
			LeanTween.move(c.GetComponent<RectTransform>(), targPos, 0.8f).setEase(LeanTweenType.easeOutElastic).setDelay(waitTime).setOnComplete(()=>{
				c.AddComponent<UIHover>();
			});
		}

		// Title and Boost grow from zero scale with an elastic ease, the title after 0.3 s and
		// Boost after 0.9 s.
		GameObject title = gameObject.transform.Find("Center").Find("Title").gameObject;
		title.SetScale(0f, 0f, 0f);
		LeanTween.scale(title.GetComponent<RectTransform>(), new Vector3(1f, 1f, 1f), 0.8f).setEase(LeanTweenType.easeOutElastic).setDelay(0.3f);

		GameObject boost = gameObject.transform.Find("Center").Find("Boost").gameObject;
		boost.SetScale(0f, 0f, 0f);
		LeanTween.scale(boost.GetComponent<RectTransform>(), new Vector3(1f, 1f, 1f), 0.8f).setEase(LeanTweenType.easeOutElastic).setDelay(0.9f);
	}

	void updateLogin()
	{
		// The activities icon is refreshed when any of the four daily flags is not 2, or when a
		// roulette is held and its timer has reached zero.
		if (!(DailyManager.Instance.DidDailyLogin == 2 && 
			DailyManager.Instance.DidDailyCollect == 2 && 
			DailyManager.Instance.DidDailyEndless == 2 && 
			DailyManager.Instance.DidDailyStory == 2) ||
			(DailyManager.Instance.CurrentRoulette > 0 && DailyManager.Instance.RouletteTimeLeft().Ticks == 0)) {

			gameObject.transform.Find ("ActivitiesNotif").GetComponent<NotifIconHandler> ().RemoveIcon ();
			gameObject.transform.Find ("ActivitiesNotif").GetComponent<NotifIconHandler> ().AddIcon ();
		}

		DailyManager.Instance.PopupDailyQuests(false);

		// GameObject.Find converts to true when a restore or controls popup already exists, so
		// either one counts as a popup already showing.
		_didPopup = DidRoulettePopup;
		_didPopup = _didPopup || GameObject.Find ("CanvasTransition/PopupRestore");
		_didPopup = _didPopup || GameObject.Find ("CanvasTransition/PopupControls");

		GameObject ad = GameObject.Find("CanvasTransition").transform.Find("IndigoAds").gameObject;
		// The downloader starts whether or not the ad is then shown.
		ad.GetComponent<CustomAd> ().StartDownloader ();

		// The ad panel stays active only if WillDisplayAd is true; DidAdsPopup then blocks it on
		// later menu loads.
		if (!_didPopup && !DidAdsPopup) {
			ad.SetActive (true);

			if (ad.GetComponent<CustomAd> ().WillDisplayAd) {
				ad.SetActive (true);
				DidAdsPopup = true;
				_didPopup = true;
			} else {
				ad.SetActive (false);
				_didPopup = false;
			}
		}

		bool freshPlay = SaveManager.Instance.FirstPlay(); 

		if (!_didPopup) {
			// For a returning player whose stored version differs from Application.version, the
			// stored version is updated first, so What's New shows once per version.
			if (!freshPlay && SaveManager.Instance.LastVersion != Application.version) {
				SaveManager.Instance.LastVersion = Application.version;
				gameObject.GetComponent<WhatsNew> ().Popup ();
				_didPopup = true;
			}
		}

		if (!_didPopup) {
			// The daily login popup appears only when the stored version is already current and
			// DidDailyLogin is not 2.
			if (!freshPlay && SaveManager.Instance.LastVersion == Application.version && !(DailyManager.Instance.DidDailyLogin == 2)) {
				DailyManager.Instance.UpdateDailyLogin();
				DailyManager.Instance.PopupDailyLogin();
				_didPopup = true;
			}
		}

		if (!_didPopup && NewsFeedDownloader.DidUpdateNews)
		{
			// The flag is cleared so that the news popup is not shown again until the flag is set
			// anew.
			NewsFeedDownloader.DidUpdateNews = false;

			GameObject popupNewsAsset = (GameObject)Instantiate(AssetManager.Instance.Load("NewsFeed/PopupNewsFeed"), Vector3.zero, new Quaternion());
			popupNewsAsset.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
			popupNewsAsset.GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
			popupNewsAsset.GetComponent<PopupConfirmHandler>().SetCancelOut(true);

			_didPopup = true;
		}

		if (!_didPopup) {
			// A fresh play never gets the roulette prompt here, even when a roulette is ready.
			if (!freshPlay && DailyManager.Instance.CurrentRoulette > 0 && DailyManager.Instance.RouletteTimeLeft().Ticks == 0) {
				StartCoroutine (waitForRouletteAd ());
			}
		}
	}

	IEnumerator waitForRouletteAd()
	{
		AdRoulette roulette = GameObject.Find ("Canvas/UIBackButton/Video").GetComponent<AdRoulette> ();

		// The coroutine polls every 0.5 s, with no time limit, until the roulette reports ready.
		while (!roulette.IsReady()) {
			yield return new WaitForSeconds (0.5f);
		}

		// Both flags are set before the popup is built; confirming calls DoActivateRoulette, and
		// cancelling has no callback.
		DidRoulettePopup = true;
		_didPopup = true;

		GameObject confirm = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
		confirm.transform.SetParent(GameObject.Find ("CanvasTransition").transform, false);
		confirm.GetComponent<PopupConfirmHandler> ().SetText (LocalizableText.getLocalTextAt ("roulette_spin"), LocalizableText.getLocalTextAt ("roulette_next_spin"));
		confirm.GetComponent<PopupConfirmHandler> ().SetCallBacks (roulette.DoActivateRoulette, null);

		FeedbackManager.Instance.NotifSuccess();
	}
}
