/*
 * Scene-level UI controller that fixes resolution and frame rate on wake, shows the saved coin
 * total, and backs the menu buttons. Scene changes and game starts first start the
 * CanvasTransition fade and then act after a 0.7 second delay, so the fade plays before the
 * switch. Game modes are chosen by writing GameManager.Instance.Mode before loading character
 * select. Services start once per run through the static DidInitServices flag. Coin changes
 * refresh or briefly show a counter, then fly coin sprites across the CanvasTransition canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UISceneHandler : MonoBehaviour
{
    public static string SceneAfterPreload = "";
    /// <summary>
    /// Static, so it keeps its value across scene loads and new handler instances;
    /// InitializeServices sets it before doing any work, so the service setup runs at most once per
    /// run.
    /// </summary>
    public static bool DidInitServices = false;


    void Awake()
    {
        // Aspect ratio used to derive the height for a fixed 1280-wide resolution: a 1920x1080
        // screen gives 1.777, so the height is 1280 / 1.777 ≈ 720 and the mobile resolution
        // becomes 1280x720 fullscreen at 60 Hz.
        float factor = (float)Screen.width / (float)Screen.height;

        int res = 1280;
        int fps = 60;

        if (Application.isMobilePlatform)
        {
            res = 1280;
            fps = 60;

            Application.targetFrameRate = fps;
            Screen.SetResolution(res, (int)(res / factor), true, fps);

        }
        else
            Application.targetFrameRate = fps;

    }

    void Start()
    {
        // Expects Canvas to contain UICoins/Coins with a Text component; "D6" pads the total to
        // six digits, so 42 shows as 000042.
        if (GameObject.Find("Canvas") != null)
            GameObject.Find("Canvas").transform.Find("UICoins").Find("Coins").gameObject.GetComponent<Text>().text = SaveManager.Instance.GetCoins().ToString("D6");

    }

    /// <summary>
    /// Starts the fade if a CanvasTransition object exists, then loads the scene from the
    /// AgentAliens folder 0.7 seconds later.
    /// </summary>
    public void LoadNewSceneWithTransition(string name)
    {
        AnalyticsManager.Instance.LogScreenEnter(name);

        if (GameObject.Find("CanvasTransition"))
        {
            GameObject.Find("CanvasTransition").GetComponent<LoadingTransition>().StartTransition(false);
        }

        LeanTween.delayedCall(0.7f, () =>
        {
            // The lambda captures the name parameter, so reassigning it here changes which scene
            // loads: in web demo mode a request for MainMenu goes to CharacterSelect instead.
            if (SaveManager.WebDemoMode && name == "MainMenu")
                name = "CharacterSelect";
            
            SceneManager.LoadScene("AgentAliens/" + name);

        });
    }

    public void InitializeServices()
    {
        if (DidInitServices == false)
        {
            DidInitServices = true;

            initAds();

            initIAP();

            initGamesServices();

            FeedbackManager.Instance.Initialize();

            // Runs after the service initializers and scans the root objects the active scene
            // holds at that moment.
            checkUnityObjects();

        }

    }


    /// <summary>
    /// Unlike LoadNewSceneWithTransition, this has no null check and needs a CanvasTransition
    /// object with a LoadingTransition in the scene.
    /// </summary>
    public void StartEndlessGameManager()
    {
        GameObject.Find("CanvasTransition").GetComponent<LoadingTransition>().StartTransition(false);

        LeanTween.delayedCall(0.7f, () =>
        {
            GameManager.Instance.StartNewEndlessGame();
        });

    }

    /// <summary>
    /// The mode is written to the GameManager singleton before character select loads; the Story
    /// and Boss variants below differ only in the mode value.
    /// </summary>
    public void StartEndlessCharSelect()
    {
        GameManager.Instance.Mode = GameMode.ENDLESS;
        LoadNewSceneWithTransition("CharacterSelect");
    }

    public void StartStoryCharSelect()
    {
        GameManager.Instance.Mode = GameMode.CAMPAIGN;
        LoadNewSceneWithTransition("CharacterSelect");
    }

    public void StartBossCharSelect()
    {
        GameManager.Instance.Mode = GameMode.BOSSRUSH;
        LoadNewSceneWithTransition("CharacterSelect");
    }

    public void StartBossGameManager()
    {
        GameObject.Find("CanvasTransition").GetComponent<LoadingTransition>().StartTransition(false);
        LeanTween.delayedCall(0.7f, () =>
        {
            GameManager.Instance.StartNewBossGame();
        });
    }

    public void StartSurvivalCharSelect()
    {
        GameManager.Instance.Mode = GameMode.SURVIVAL;
        LoadNewSceneWithTransition("CharacterSelect");
    }

    public void StartSurvivalGameManager()
    {
        GameObject.Find("CanvasTransition").GetComponent<LoadingTransition>().StartTransition(false);
        LeanTween.delayedCall(0.7f, () =>
        {
            GameManager.Instance.StartNewSurvivalGame();
        });
    }

    /// <summary>
    /// The shop popup is never opened in web demo mode.
    /// </summary>
    public void BuyCoins()
    {
        if (SaveManager.WebDemoMode)
            return;

        // Instantiated at the origin, then parented with worldPositionStays false so its prefab
        // layout is kept relative to the canvas.
        GameObject popup = Instantiate((GameObject)AssetManager.Instance.Load("UI/Popup/PopupShop"), Vector3.zero, default(Quaternion));
        popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
    }


    private void initAds()
    {
        AdHandlerFuse.Instance.Initialize();
        AdHandlerUnityAds.Instance.Initialize();

    }

    private void initIAP()
    {
        IAPManager.Instance.Initialize();
    }

    private void initGamesServices()
    {
        GamesServicesManager.Instance.Initialize();
        GamesServicesManager.Instance.TryAuthenticate();

    }

    /// <summary>
    /// Every root name is logged; roots named IAPUtil, UnityAdsCallbackExecutorObject or
    /// UniAndroidPermission are marked DontDestroyOnLoad so they outlive scene changes.
    /// </summary>
    private void checkUnityObjects()
    {
        List<GameObject> roots = new List<GameObject>();

        roots.AddRange(SceneManager.GetActiveScene().GetRootGameObjects());

        foreach (GameObject root in roots)
        {
            Trace.Log(root.name);

            if (root.name == "IAPUtil")
            {
                DontDestroyOnLoad(root);
                Trace.Log("Found IAPUtil");

            }

            if (root.name == "UnityAdsCallbackExecutorObject")
            {
                DontDestroyOnLoad(root);
                Trace.Log("Found UnityAdsCallbackExecutorObject");

            }

            if (root.name == "UniAndroidPermission")
            {
                DontDestroyOnLoad(root);
                Trace.Log("Found UniAndroidPermission");
            }

        }

    }


    /// <summary>
    /// The confirm callback wipes all PlayerPrefs and resets the saga map sectors; the cancel
    /// callback is null.
    /// </summary>
    public void DeleteSaveData()
    {
        GameObject popup = Instantiate((GameObject)AssetManager.Instance.Load("UI/Popup/PopupConfirm"), Vector3.zero, default(Quaternion));
        popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
        popup.GetComponent<PopupConfirmHandler>().SetText("Reset Save Data?", "Delete Player Preferences file.");
        popup.GetComponent<PopupConfirmHandler>().SetCallBacks(() =>
        {

            PlayerPrefs.DeleteAll();
            SagaMapManager.Instance.ResetSectors();

        }, null);
    }

    public void DoSettings()
    {
        GameObject popup = Instantiate((GameObject)AssetManager.Instance.Load("UI/Popup/PopupSettings"), Vector3.zero, default(Quaternion));
        popup.transform.SetParent(GameObject.Find("CanvasTransition").transform, false);
    }



    /// <summary>
    /// The value argument drives only the fly animation, while the displayed number is always read
    /// from SaveManager. Without a Canvas/UICoins/Coins object, a temporary counter is created
    /// under CanvasTransition with its buy button greyed out and stripped of its button, event
    /// trigger and sparks. After 2 seconds it shrinks to zero over 0.16 seconds and is destroyed.
    /// </summary>
    public void UpdateCoins(int value)
    {
        if (GameObject.Find("Canvas/UICoins/Coins"))
            GameObject.Find("Canvas/UICoins/Coins").gameObject.GetComponent<Text>().text = SaveManager.Instance.GetCoins().ToString("D6");
        else
        {
            GameObject canvas = GameObject.Find("CanvasTransition");

            GameObject coins = Instantiate((GameObject)AssetManager.Instance.Load("UI/UICoins"), canvas.transform);
            coins.transform.Find("Coins").gameObject.GetComponent<Text>().text = SaveManager.Instance.GetCoins().ToString("D6");
            GameObject buyButton = coins.transform.Find("BuyCoins").gameObject;
            buyButton.GetComponent<Image>().color = Color.gray;
            buyButton.GetComponent<Button>().interactable = false;
            Destroy(buyButton.GetComponent<GenericButton>());
            Destroy(buyButton.GetComponent<UnityEngine.EventSystems.EventTrigger>());
            Destroy(buyButton.transform.Find("sparks").gameObject);
            
            LeanTween.scale(coins.GetComponent<RectTransform>(), Vector3.zero, 0.16f).setDelay(2f).setOnComplete(() =>
            {
                Destroy(coins);
            });
        }

        AnimateCoins(value);
    }


    public void AnimateCoins(int coins)
    {
        if (coins == 0)
            return;

        // Uses the absolute amount clamped to 3..10 coins: 100 gives 100/500 = 0, raised to 3;
        // 2500 gives 5; 8000 gives 16, cut to 10.
        int numParts = Mathf.Max(3, Mathf.Abs(coins) / 500);
        numParts = Mathf.Min(10, numParts);

        GameObject parentCanvas = GameObject.Find("CanvasTransition");

        Vector3 start, end;

        float factor = (float)Screen.width / (float)Screen.height;
        // Scales the 640 half-width against a 16:9 (1.77) ratio: at 16:9 factoredUI is about 640
        // and the x position is 490; at 4:3 it is about 482 and x is about 332.
        float UIRatio = factor / 1.77f;

        float factoredUI = 640 * UIRatio;

        // A gain flies from the centre to the counter position (y 300), while a spend starts at
        // the counter and rises to y 480.
        if (coins > 0)
        {
            start = new Vector3(0, 0, 1000);
            end = new Vector3(factoredUI - 150, 300, -1000);
        }
        else
        {
            start = new Vector3(factoredUI - 150, 300, -1000);

            end = new Vector3(factoredUI - 150, 480, -1000);
        }


        for (int i = 0; i < numParts; i++)
        {

            // Coins are staggered 0.08 seconds apart; the delayed calls are tied to this
            // gameObject.
            LeanTween.delayedCall(gameObject, i * 0.08f, () =>
            {   
                // Spending spawns sparks at the start point as each coin leaves; gaining spawns
                // them at the end point once the coin arrives.
                if (coins < 0)
                {
                    GameObject sparks = Instantiate((GameObject)AssetManager.Instance.Load("UI/CoinSparks"), start, default(Quaternion), parentCanvas.transform);
                    sparks.transform.localPosition = start;
                    Destroy(sparks, 1f);
                }
 
                GameObject coin = Instantiate((GameObject)AssetManager.Instance.Load("UI/CoinAnim"), start, default(Quaternion), parentCanvas.transform);
                coin.transform.localPosition = start;

                // Each coin starts transparent at 0.75 scale, fades in over 0.08s and moves for
                // 0.33s with ease-out. A fade-out starting at 0.3s ends about 0.364s in, and the
                // coin is then destroyed.
                GOMacros.SetColor(coin, 255, 255, 255, 0);
                GOMacros.SetScale(coin, 0.75f, 0.75f, 0.75f);

                LeanTween.alpha(coin.GetComponent<RectTransform>(), 255, 0.08f);
                LeanTween.move(coin.GetComponent<RectTransform>(), end, 0.33f).setEase(LeanTweenType.easeOutQuad);
                LeanTween.alpha(coin.GetComponent<RectTransform>(), 0, 0.064f).setDelay(0.3f).setOnComplete(() =>
                {
                    if (coins > 0)
                    {
                        GameObject sparks = Instantiate((GameObject)AssetManager.Instance.Load("UI/CoinSparks"), end, default(Quaternion), parentCanvas.transform);
                        sparks.transform.localPosition = end;
                        Destroy(sparks, 1f);
                    }

                    Destroy(coin);
                });

            });
        }
    }

    /// <summary>
    /// Parents the rate popup directly under CanvasTransition and activates it.
    /// </summary>
    public void RateUsButton()
    {
        GameObject parentCanvas = GameObject.Find("CanvasTransition");
        GameObject popup = Instantiate((GameObject)AssetManager.Instance.Load("UI/Popup/PopupRate"), parentCanvas.transform);
        popup.SetActive(true);
    }


}
