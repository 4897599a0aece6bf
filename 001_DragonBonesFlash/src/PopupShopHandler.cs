/*
 * Coin and bundle shop popup that fills six slot rows from IAPManager product data and starts
 * purchases with a spinner shown. On success it grants goods through IAPActions, logs analytics
 * and updates both coin displays. Every purchase or restore path ends in endSpinner, which
 * rechecks the slots 0.16 s later so a just-bought bundle shows as purchased. Bundle purchases and
 * restores may also reload a MapScreen or CharacterSelect scene after 2.5 s.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupShopHandler : MonoBehaviour {
	// Use this for initialization
	GameObject _image = null;
	/// <summary>
	/// Text showing the saved coin total.
	/// </summary>
	GameObject _coins = null;
	GameObject _spinner = null;
	/// <summary>
	/// Scroll view content holding ShopSlot1 to ShopSlot6 and the ListPositionCtrl.
	/// </summary>
	GameObject _content = null;
	void Awake() {
		_image = gameObject.transform.Find("Image").gameObject;
        _coins = _image.transform.Find("Coins").gameObject;
		_spinner = gameObject.transform.Find("Spinner").gameObject;
        _content = gameObject.transform.Find ("Image").Find ("Scroll View").Find("Viewport").Find ("Content").gameObject;

        // Shows the saved total as soon as the popup exists, passing a change of 0.
        updateCoins(0);
    }

    // Use this for initialization
    void Start() {

        OpenPopup();
        
    }

	void updateCoins(int value){
        // Prevents crash when changing resolutions that cause HUD to refresh while still in the shop screen
		if (_coins != null) {
			// "D6" pads to six digits, so 3000 shows as 003000; totals above 999999 print all
			// their digits.
			_coins.GetComponent<UnityEngine.UI.Text> ().text = SaveManager.Instance.GetCoins ().ToString ("D6");
		}
        // updates main UI; don't know why this is needed but it is to sync them
		Camera.main.GetComponent<UISceneHandler> ().UpdateCoins (value);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void OpenPopup() {

        // Children are looked up again each time the popup opens, refreshing the references set in
        // Awake.
        _coins = _image.transform.Find("Coins").gameObject;
        _spinner = gameObject.transform.Find("Spinner").gameObject;

        // Slot buttons are configured before the grow tween starts.
        checkIAPAvailable();
        GOMacros.SetScale(_image, 0f, 0f, 0f);

        LeanTween.scale(_image, new Vector3(1f, 1f, 1f), 0.15f);
        AnalyticsManager.Instance.LogShopUp();
		// Initial selection goes to the sixth slot's button, then the list control is moved by 4.
		UISelector.Instance.SelectOnPopup (gameObject, gameObject.transform.Find("Image/Scroll View/Viewport/Content/ShopSlot6/Button")?.gameObject);
        _content.GetComponent<ListPositionCtrl>().moveContentBy(4);
	}
	
	public void ClosePopup() {
		// Destroyed after the shrink; analytics and reselection happen immediately.
		LeanTween.scale (_image, new Vector3 (0f, 0f, 0f), 0.15f).setOnComplete(()=>{
			Destroy(gameObject);
		});
        AnalyticsManager.Instance.LogShopDown();
        UISelector.Instance.ReselectOnClose(gameObject);

    }


    public void OnCancel() {

		ClosePopup ();

    }

    private void checkIAPAvailable(){
        List<string> itemNames = new List<string>();
        itemNames.Add("package_3000_coins");
        itemNames.Add("package_12000_coins");
        itemNames.Add("package_50000_coins");
        itemNames.Add("package_story_full_plus_50000_coins");
        itemNames.Add("package_unlock_story_plus_base_aliens_plus_50000_coins");
        itemNames.Add("package_story_full_plus_upgraded_base_aliens_plus_50000_coins");
        itemNames.Add("package_story_full_plus_upgraded_base_aliens_season_pass_plus_50000_coins");


        // Slot i reads itemNames[i - 1], so ShopSlot4 shows package_story_full_plus_50000_coins.
        for (int i = 1; i <= 6; i++) {
            // A missing slot or child makes Find return null, and the next member access throws.
            Transform slot = _content.transform.Find("ShopSlot" + i);
            GameObject desc = slot.Find("Text").gameObject;
            GameObject button = slot.Find("Button").gameObject;
            GameObject buttonText = slot.Find("Button").Find("Text").gameObject;
            // When IAP is ready, each slot shows store description and price and is enabled;
            // otherwise its button is disabled and greyed.
            if (IAPManager.Instance.HasInitialized()) {
                desc.GetComponent<UnityEngine.UI.Text>().text = IAPManager.Instance.GetProductDescription(itemNames[i - 1]);
                buttonText.GetComponent<UnityEngine.UI.Text>().text = IAPManager.Instance.GetProductPrice(itemNames[i - 1]);
                button.GetComponent<UnityEngine.UI.Button>().interactable = true;
                // Owned products lose their click handler components and show "Already Purchased"
                // on the button.
                if (IAPManager.Instance.GetProductRestored(itemNames[i - 1])) {
                    button.GetComponent<UnityEngine.UI.Button>().interactable = false;
                    Destroy(button.GetComponent<GenericButton>());
                    Destroy(button.GetComponent<UnityEngine.EventSystems.EventTrigger>());
                    buttonText.GetComponent<UnityEngine.UI.Text>().text = "Already\nPurchased";
                }
            } else {
                button.GetComponent<UnityEngine.UI.Button>().interactable = false;
                button.GetComponent<GenericButton>().enabled = false;
                button.GetComponent<UnityEngine.UI.Image>().color = Color.gray;
            }
        }
    }

    /// <summary>
    /// A failure only hides the spinner and logs; no message is shown to the player.
    /// </summary>
    private void purchaseFailed() {
        endSpinner();
        Trace.Log("Purchase Fail");
    }

    private void startSpinner() {
        // The spinner is looked up again if the field is null.
        if (_spinner == null) {
            _spinner = gameObject.transform.Find("Spinner").gameObject;
        }
        if(_spinner != null) {
            _spinner.SetActive(true);
        }
    }

    private void endSpinner() {
        if (_spinner == null) {
            _spinner = gameObject.transform.Find("Spinner").gameObject;
        }
        if (_spinner != null) {
            _spinner.SetActive(false);
        }
        // The delayed recheck is tied to the shop object.
        LeanTween.delayedCall(gameObject, 0.16f, ()=> {
            checkIAPAvailable(); // Returning from IAP dialog - enables buttons/shows Completed
        });
    }


    public void OnBuyCoinPack1() {
        startSpinner();
        IAPManager.Instance.OnPurchaseClicked("package_3000_coins", purchasedCoinPack1, purchaseFailed);
    }

    /// <summary>
    /// Each coin pack runs the same order: grant coins, log analytics with the amount, refresh both
    /// displays, hide the spinner, play success feedback.
    /// </summary>
    private void purchasedCoinPack1() {
        IAPActions.BuyCoins(3000);
        AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPCoinPack1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, 3000);
        Trace.Log("3000");
        updateCoins(3000);
        endSpinner();
        FeedbackManager.Instance.NotifSuccess();
    }

    public void OnBuyCoinPack2() {
        startSpinner();
        IAPManager.Instance.OnPurchaseClicked("package_12000_coins", purchasedCoinPack2, purchaseFailed);

    }

    private void purchasedCoinPack2() {
        IAPActions.BuyCoins(12000);
        AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPCoinPack2, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, 12000);
        Trace.Log("12000");
        updateCoins(12000);
        endSpinner();
        FeedbackManager.Instance.NotifSuccess();
    }

    public void OnBuyCoinPack3() {
        startSpinner();
        IAPManager.Instance.OnPurchaseClicked("package_50000_coins", purchasedCoinPack3, purchaseFailed);
    }

    private void purchasedCoinPack3() {
        IAPActions.BuyCoins(50000);
        AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPCoinPack3, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, 50000);
        Trace.Log("50000");
        updateCoins(50000);
        endSpinner();
        FeedbackManager.Instance.NotifSuccess();
    }

    public void OnBuyStory() {
    }

    private void purchasedStory() {
    }


    public void OnBuyBundle1() {
        startSpinner();
        IAPManager.Instance.OnPurchaseClicked("package_story_full_plus_50000_coins", purchasedBundle1, purchaseFailed);
    }

    /// <summary>
    /// Grants the story and 50000 coins. endSpinner's recheck waits 0.16 s, so it sees the restored
    /// flag set a few lines later and marks the slot purchased.
    /// </summary>
    private void purchasedBundle1() {
        IAPActions.BuyStory();
        IAPActions.BuyCoins(50000);
        AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPStoryBundle1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, 50000);
        updateCoins(50000);
        endSpinner();
        popupStoryPrompt();
        IAPManager.Instance.SetProductRestored("package_story_full_plus_50000_coins", true);
        FeedbackManager.Instance.NotifSuccess();
        // Only a MapScreen scene reloads here; the other bundles also try CharacterSelect.
        refreshScene("MapScreen");
    }

    public void OnBuyBundle2() {
        startSpinner();
        IAPManager.Instance.OnPurchaseClicked("package_unlock_story_plus_base_aliens_plus_50000_coins", purchasedBundle2, purchaseFailed);
    }

    private void purchasedBundle2() {
        // IAPActions.BuyBundle2 grants the contents; 50000 is the amount logged and passed to the
        // HUD.
        IAPActions.BuyBundle2();
        AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPStoryBundle2, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, 50000);
        updateCoins(50000);
        endSpinner();
        popupStoryPrompt();
        IAPManager.Instance.SetProductRestored("package_unlock_story_plus_base_aliens_plus_50000_coins", true);
        FeedbackManager.Instance.NotifSuccess();
        // Tries MapScreen first; CharacterSelect is checked only when the active scene name does
        // not contain MapScreen.
        if (!refreshScene("MapScreen")) {
            refreshScene("CharacterSelect");
        }
    }

    public void OnBuyBundle3() {
        startSpinner();
        IAPManager.Instance.OnPurchaseClicked("package_story_full_plus_upgraded_base_aliens_plus_50000_coins", purchasedBundle3, purchaseFailed);
    }

    private void purchasedBundle3() {
        IAPActions.BuyBundle3();
        AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPStoryBundle3, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, 50000);
        updateCoins(50000);
        endSpinner();
        popupStoryPrompt();
        IAPManager.Instance.SetProductRestored("package_story_full_plus_upgraded_base_aliens_plus_50000_coins", true);
        FeedbackManager.Instance.NotifSuccess();
        if (!refreshScene("MapScreen")) {
            refreshScene("CharacterSelect");
        }
    }

    public void OnBuyBundle4() {
        startSpinner();
        IAPManager.Instance.OnPurchaseClicked("package_story_full_plus_upgraded_base_aliens_season_pass_plus_50000_coins", purchasedBundle4, purchaseFailed);
    }

    private void purchasedBundle4() {
        IAPActions.BuyBundle4();
        AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPStoryBundle4, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, 50000);
        updateCoins(50000);
        endSpinner();
        popupStoryPrompt();
        IAPManager.Instance.SetProductRestored("package_story_full_plus_upgraded_base_aliens_season_pass_plus_50000_coins", true);
        FeedbackManager.Instance.NotifSuccess();
        if (!refreshScene("MapScreen")) {
            refreshScene("CharacterSelect");
        }
    }

    private void popupStoryPrompt() {
        // The notification is created 0.32 s later under CanvasTransition; the delayed call is
        // tied to the shop object.
        LeanTween.delayedCall(gameObject, 0.32f, () => {
            GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
            popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
            popup.GetComponent<PopupConfirmHandler>().SetText("Story Fully Unlocked!", "The first Levels of all Sectors are now unlocked.");
            FeedbackManager.Instance.NotifSuccess();
        });
    }

    public void OnRestoreStart() {
        
        startSpinner();
        Debug.Log("OnRestoreStart");
        // RestoreProducts reports completion through OnRestoreEnd.
        IAPManager.Instance.RestoreProducts(OnRestoreEnd);

    }

    /// <summary>
    /// Shows "Completed." whatever didRestore is, then refreshes coins with a change of 0 and tries
    /// a scene reload.
    /// </summary>
    public void OnRestoreEnd(bool didRestore) {
        Debug.Log("OnRestoreEnd " + didRestore );
        GameObject popup = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Popup/PopupNotif"), Vector3.zero, new Quaternion());
        popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
        popup.GetComponent<PopupConfirmHandler>().SetText("Restore Purchases", "Completed.");
        FeedbackManager.Instance.NotifWarning();
        endSpinner();
        updateCoins(0);
        if (!refreshScene("MapScreen")) {
            refreshScene("CharacterSelect");
        }
    }

    /// <summary>
    /// Reloads the active scene after 2.5 s only when its name contains the given text, and returns
    /// whether it matched.
    /// </summary>
    private bool refreshScene(string name) {
        bool found = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains(name);
        if (found) {
            LeanTween.delayedCall(gameObject, 2.5f, () => {
                UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            });
        }
        return found;
    }
}
