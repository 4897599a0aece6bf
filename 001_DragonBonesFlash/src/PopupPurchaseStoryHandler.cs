/*
 * Works beside a PopupConfirmHandler on the same object to offer either a story purchase through
 * IAPManager or unlocking the next map sector for 3000 coins. SetCallBacks has to run before
 * either action, since both success paths invoke _purchaseCallback directly. On success the cancel
 * callback is cleared, the confirm popup closes, and a MapScreen scene is reloaded after 2.5 s.
 */
using UnityEngine;

public class PopupPurchaseStoryHandler : MonoBehaviour {

    private System.Action _purchaseCallback;
    private System.Action _cancelCallback;
    /// <summary>
    /// One-based sector number; sector n is stored at Sectors[n - 1], so 3 updates Sectors[2].
    /// </summary>
    private int _nextSector;

	void Start () {
		// With ?. a missing StoryPurchaseAll child passes null as the selection target.
		UISelector.Instance.SelectOnPopup(gameObject, gameObject.transform.Find("Image/StoryPurchaseAll")?.gameObject);
        // Taps on the background do not cancel this popup.
        GetComponent<PopupConfirmHandler>().SetCancelOut(false);
    }

    public void SetCallBacks(System.Action actionConfirm, System.Action actionCancel, int nextSector) {
        _purchaseCallback = actionConfirm;
        _cancelCallback = actionCancel;
        _nextSector = nextSector;

        // The confirm handler gets only the cancel action; purchase success is handled in this
        // class.
        GetComponent<PopupConfirmHandler>().SetCallBacks(null, _cancelCallback);
    }

    public void DoPurchaseStory() {

        // A failed or cancelled store purchase goes straight to the cancel callback.
        IAPManager.Instance.OnPurchaseClicked("package_story_full", purchaseSuccess, _cancelCallback);

    }

    private void purchaseSuccess() {
        AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPStoryPack, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, 0);
        IAPActions.BuyStory();

        _purchaseCallback();
        // The cancel callback is cleared here and in the confirm handler before ClosePopup, so no
        // cancel action is left to run during the close.
        _cancelCallback = null;
        GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
        GetComponent<PopupConfirmHandler>().ClosePopup();
        refreshScene("MapScreen");
    }

    public void DoUnlockNext() {
    
        int coins = SaveManager.Instance.GetCoins();
        // Fixed price; with fewer than 3000 coins the player is sent to BuyCoins instead and
        // nothing is saved.
        int price = 3000;

        if (coins >= price) {
            SaveManager.Instance.AddCoins(-price);
            // The sector entry is read, marked purchased and assigned back before SaveSectors
            // persists the list.
            SagaMapManager.SectorData data = SagaMapManager.Instance.Sectors[_nextSector-1];
            data.purchased = true;
            SagaMapManager.Instance.Sectors[_nextSector-1] = data;
            SagaMapManager.Instance.SaveSectors();
            Debug.Log("PURCHASE NEXT SECTOR: " + (_nextSector-1));

            AnalyticsManager.Instance.LogIAPBuy(AnalyticsManager.IAPStoryPack + " Sector " + _nextSector, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, price);
            _purchaseCallback();
            _cancelCallback = null;
            GetComponent<PopupConfirmHandler>().SetCallBacks(null, null);
            GetComponent<PopupConfirmHandler>().ClosePopup();
            // The HUD coin display is told about the -3000 change separately from SaveManager.
            Camera.main.GetComponent<UISceneHandler>().UpdateCoins(-price);
            refreshScene("MapScreen");
        } else {
            GameObject.Find("Main Camera").GetComponent<UISceneHandler>().BuyCoins();
        }

    }

    /// <summary>
    /// Reloads the active scene after 2.5 s only when its name contains the given text, and returns
    /// whether it matched; the delayed call is tied to the parent object.
    /// </summary>
    private bool refreshScene(string name) {
        bool found = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains(name);
        if (found) {
            LeanTween.delayedCall(gameObject.transform.parent.gameObject, 2.5f, ()=> {
                UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            });
        }
        return found;
    }
}
