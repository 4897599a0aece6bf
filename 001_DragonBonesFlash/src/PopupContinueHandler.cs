/*
 * Runs the continue-after-failure popup, which offers four ways to continue: a ticket, a rewarded
 * video, 100 coins, or declining. On opening, Start shows the ticket button when tickets remain
 * and otherwise hides it. It then sets the UI focus and left-navigation to match, and scales the
 * panel up. Every path that continues shrinks the panel, runs the confirm callback, and destroys
 * the popup. Declining runs the cancel callback instead. The coin counter is refreshed every
 * frame, so coins bought through the sibling BuyCoins button show up while the popup is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupContinueHandler : MonoBehaviour {

	private GameObject _image;
	private GameObject _coins;

	private Action _confirmCallback;
	private Action _cancelCallback;

	void Awake () {
		_image = gameObject.transform.Find("Image").gameObject;
		// The coin display and the BuyCoins button live in a "UICoins" sibling of "Image", not
		// inside the panel.
		_coins = _image.transform.parent.Find("UICoins").Find("Coins").gameObject;
		updateCoins();
		_confirmCallback = null;
		_cancelCallback = null;
        // The BuyCoins button is wired to the UISceneHandler on the main camera.
        _image.transform.parent.Find("UICoins").Find("BuyCoins").gameObject.GetComponent<Button>().onClick.AddListener(Camera.main.GetComponent<UISceneHandler>().BuyCoins);
	}

	void Start () {
		OpenPopup();
	}

	// Update is called once per frame
	void Update () {
		updateCoins();
	}

	private void updateCoins () {
		// D6 zero-pads the balance to six digits, so 1234 coins displays as "001234".
		_coins.GetComponent<Text>().text = SaveManager.Instance.GetCoins().ToString("D6");
	}

    public void OpenPopup()
    {
        // In web demo mode the popup never appears: it counts as declined at once, running the
        // cancel callback and destroying itself. Callbacks set after instantiation would not exist
        // yet when Start runs this path.
        if (SaveManager.WebDemoMode) {
            if (_cancelCallback != null) { _cancelCallback(); }
            Destroy(gameObject);
        } else {
            // With no tickets left, the ticket button is hidden, focus starts on "Ads", and moving
            // left from "No" goes to "CoinButton" instead of the missing ticket.
            if (SaveManager.Instance.TicketsContinue <= 0) {
                _image.transform.Find("Ticket").gameObject.SetActive(false);
                UISelector.Instance.SelectOnPopup(gameObject, _image.transform.Find("Ads").gameObject);
                UISelector.Instance.SetNavLeft(_image.transform.Find("No").gameObject, _image.transform.Find("CoinButton").gameObject, true);
            } else {
                // The ticket label reads the localized suffix followed by the count, for example
                // "... x3" with three tickets.
                _image.transform.Find("Ticket").GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("alien_tickets_suffix") + " x" + SaveManager.Instance.TicketsContinue;
                UISelector.Instance.SelectOnPopup(gameObject, _image.transform.Find("Ticket").gameObject);
                UISelector.Instance.SetNavLeft(_image.transform.Find("No").gameObject, _image.transform.Find("Ticket").gameObject, true);
            }
            checkVideoAvailable();
            updateCoins();
            _image.SetScale(0f, 0f, 0f);
            LeanTween.scale(_image, new Vector3(1f, 1f, 1f), 0.15f);
        }
    }

	public void ClosePopup()
    {
        LeanTween.scale(_image, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete(() => {
			if (_cancelCallback != null) { _cancelCallback(); }
			Destroy(gameObject);
		});
	}

	public void OnCancel () {
		ClosePopup();
	}

	/// <summary>
	/// Only logs a failed-ad analytics event when no video is ready; the popup still opens either
	/// way.
	/// </summary>
	private void checkVideoAvailable () {
		if (!gameObject.GetComponent<AppAds>().IsVideoReady()) {
			AnalyticsManager.Instance.LogFailedAds(AnalyticsManager.CatContinues, "Unity");
		}
	}

	public void OnWatch () {
		Debug.Log("ON WATCH");
		// The result arrives in adWatchSuccess.
		gameObject.GetComponent<AppAds>().ShowVideoAd(adWatchSuccess, 1);
	}

	private void adWatchSuccess (bool didSucceed) {
		Debug.Log("ON WATCH CALLBACK");
		if (didSucceed) {
			Debug.Log("ON WATCH SUCCESS");
            // A completed video continues the game the same way paying or using a ticket does.
            LeanTween.scale(_image, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete(() => {
				if (_confirmCallback != null) { _confirmCallback(); }
				Destroy(gameObject);
			});
		} else {
			Debug.Log("ON WATCH FAILED");
			// On failure a separate notice popup opens under "CanvasTransition" with no callbacks,
			// and this continue popup stays open so the player can choose another option.
			GameObject instance = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
			instance.transform.SetParent (GameObject.Find ("CanvasTransition").transform, false);
			instance.GetComponent<PopupConfirmHandler> ().SetText(LocalizableText.getLocalTextAt("popup_noads_title"), LocalizableText.getLocalTextAt("popup_noads_mes"));
			instance.GetComponent<PopupConfirmHandler> ().SetCallBacks (null, null);
			FeedbackManager.Instance.NotifWarning();
		}
	}

	public void OnPay () {
		// Continuing costs 100 coins. With 150 coins the balance drops to 50, the purchase is
		// logged, and the popup closes through the confirm path.
		if (SaveManager.Instance.GetCoins() >= 100) {
			SaveManager.Instance.AddCoins(-100);
			AnalyticsManager.Instance.LogContinue(100, (int)GameManager.Instance.Mode, GameManager.Instance.GetGameModeLevel());
			AnalyticsManager.Instance.LogShopBuy (AnalyticsManager.ShopContinueCoins,
				AnalyticsManager.Instance.LevelsLabel (GameManager.Instance.GetGameModeLevel (), (int)GameManager.Instance.Mode), 100);
			updateCoins();
			LeanTween.scale(_image, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete(() => {
				if (_confirmCallback != null) { _confirmCallback(); }
				Destroy(gameObject);
			});
		} else {
            // Without enough coins the coin purchase flow opens instead and this popup stays up;
            // the per-frame coin refresh then shows any new balance.
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
		}
	}

	public void SetCallBacks(Action actionConfirm, Action actionCancel) {
		_confirmCallback = actionConfirm;
		_cancelCallback = actionCancel;
	}

    public void OnTicket()
    {
        // The ticket count is decremented before the close tween starts.
        SaveManager.Instance.TicketsContinue--;
        LeanTween.scale(_image, new Vector3(0f, 0f, 0f), 0.15f).setOnComplete(() => {
            if (_confirmCallback != null) { _confirmCallback(); }
            Destroy(gameObject);
        });
    }
}
