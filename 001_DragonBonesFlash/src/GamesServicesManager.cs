/*
 * Wraps a games-service backend (Game Center on iOS, else Google Play) behind one shared object and
 * tracks whether authentication succeeded. Initialize must run first: it creates the backend and
 * clears both flags. Every authenticate request reports back through didAuthenticate, which sets
 * both flags to the result.
 */
using UnityEngine;

public class GamesServicesManager 
{

    #region SINGLETON
    private static GamesServicesManager _instance;
    public GamesServicesManager(){ Trace.Log("NEW GAMESSERVICES MANAGER"); }
    public static GamesServicesManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GamesServicesManager();
            }
            return _instance;
        }
    }
    #endregion

    private GSInterface _interface;
    private bool _isInitialized = false;
    private bool _isSignedIn = false;

    public void Initialize()
    {
#if UNITY_IPHONE
        _interface = new GSGameCenter();
#else
        _interface = new GSGooglePlay();
#endif
        _isInitialized = false;

        _isSignedIn = false;
        _interface.Initialize();
    }

    /// <summary>
    /// Skips the request once a previous authentication has succeeded.
    /// </summary>
    public void TryAuthenticate()
    {
        if (!_isInitialized)
        {
            _interface.Authenticate(didAuthenticate);
        }
    }

    private void didAuthenticate(bool success)
    {
        _isInitialized = success;
        _isSignedIn = success;
    }

    /// <summary>
    /// Toggles sign-in: a signed-out player starts authentication, while a signed-in player gets a
    /// confirm popup whose confirm action signs out.
    /// </summary>
    public void DynamicSignIn()
    {
        if (!_isSignedIn)
        {
            ManualSignIn();
        }
        else
        {
            GameObject popup = (GameObject)UnityEngine.Object.Instantiate(AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, default(Quaternion));
            popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
            popup.GetComponent<PopupConfirmHandler>().SetText(LocalizableText.getLocalTextAt("gpgs_header"), LocalizableText.getLocalTextAt("gpgs_signout"));
            popup.GetComponent<PopupConfirmHandler>().SetCallBacks(ManualSignOut, null);

            FeedbackManager.Instance.NotifWarning();
        }
    }

    public void ManualSignIn()
    {
        _interface.Authenticate(didAuthenticate);
    }

    public void ManualSignOut()
    {
        _interface.SignOut();

        _isInitialized = false;
        _isSignedIn = false;
    }

    public void IncrementAchievement(string id)
    {

        // Achievement calls are dropped until authentication has succeeded.
        if (_isInitialized && _interface != null)
        {
            _interface.IncrementAchievement(id);
        }
    }

    /// <summary>
    /// Calls the backend without the authentication check, so Initialize must have run before this.
    /// </summary>
    public void SyncAchievements()
    {
        _interface.SyncAchievements();
    }

    public void OpenNativeAchievements()
    {
        if (_isInitialized && _interface != null)
        {
            _interface.OpenNativeAchievements();
        }
    }
}
