// The menu scenes' objects, as the scenes would hold them: what the handlers look up, built with the stand-ins.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class MainMenuScene
{
    /// <summary>A RectTransform object with the given components under parent.</summary>
    public static GameObject UI(string name, GameObject parent, params System.Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (var c in components) go.AddComponent(c);
        return go;
    }

    /// <summary>Registers a prefab at path whose objects are built by fill before its components wake.</summary>
    public static GameObject Prefab(string path, System.Action<GameObject> fill)
    {
        var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(RectTransform));
        Resources.Register(path, root);
        fill(root);
        return root;
    }

    /// <summary>What every menu scene holds: Main Camera with UISceneHandler, Canvas with the coin
    /// counter, CanvasTransition with LoadingTransition, the EventSystem with Rewired's input module
    /// and UISelector; and the prefabs of the analytics object, the selection cursor, the confirm and
    /// notice popups, the shop popup and the notification badge.</summary>
    public static GameObject Common()
    {
        Prefab("UI/GAv4", go => go.AddComponent<GoogleAnalyticsV4>());
        Prefab("UI/UISelectorCurrent", go => go.AddComponent<Image>());
        Prefab("UI/NotifIcon", go => go.AddComponent<Image>());
        Prefab("UI/Popup/PopupShop", go => { });
        Prefab("UI/Popup/PopupConfirm", Popup);
        Prefab("UI/Popup/PopupNotif", Popup);

        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<UISceneHandler>();

        var canvas = UI("Canvas", null, typeof(Canvas));
        var coins = UI("UICoins", canvas);
        coins.GetComponent<RectTransform>().anchoredPosition = new Vector2(800f, 500f);
        UI("Coins", coins, typeof(Text));
        UI("BuyCoins", coins, typeof(Image), typeof(Button));

        var transition = UI("CanvasTransition", null, typeof(Canvas));
        var loading = transition.AddComponent<LoadingTransition>();
        loading.DoorLeft = UI("DoorLeft", transition, typeof(Image));
        loading.DoorRight = UI("DoorRight", transition, typeof(Image));
        loading.FadeLoad = UI("FadeLoad", transition, typeof(Image));
        foreach (var part in new[] { "Dim", "Text", "Bar", "BarBG" })
            UI(part, loading.FadeLoad, part == "Text" ? typeof(Text) : typeof(Image));

        var events = new GameObject("EventSystem");
        events.AddComponent<EventSystem>();
        events.AddComponent<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>();
        events.AddComponent<UISelector>();
        return canvas;
    }

    /// <summary>A confirm or notice popup: Image with Title, Text and Ok, and Dim.</summary>
    public static void Popup(GameObject root)
    {
        var image = UI("Image", root, typeof(Image));
        UI("Title", image, typeof(Text));
        UI("Text", image, typeof(Text));
        UI("Ok", image, typeof(Image), typeof(Button));
        UI("Dim", root, typeof(Image), typeof(Button));
        root.AddComponent<PopupConfirmHandler>();
    }

    /// <summary>The popup of that prefab name that CanvasTransition holds now, or null.</summary>
    public static PopupConfirmHandler OpenPopup(string name)
    {
        var popup = GameObject.Find("CanvasTransition/" + name + "(Clone)");
        return popup == null ? null : popup.GetComponent<PopupConfirmHandler>();
    }

    public static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }
}
