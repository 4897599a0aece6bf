// The objects of a menu scene that the settings handlers look up, and the prefabs they load, as the
// scene and its prefabs would hold them (scenes and prefabs are not written).
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class MenuScene
{
    /// <summary>Main Camera with UISceneHandler, the coins display, CanvasTransition with LoadingTransition, the EventSystem
    /// with UISelector; the popup prefabs registered; then one frame so that they start.</summary>
    public static void Build()
    {
        Prefab("UI/GAv4").AddComponent<GoogleAnalyticsV4>();
        Prefab("UI/UISelectorCurrent");
        Prefab("UI/CoinAnim").AddComponent<Image>();
        Prefab("UI/CoinSparks");

        GameObject confirm = Popup("UI/Popup/PopupConfirm", "Ok");
        confirm.AddComponent<PopupConfirmHandler>();

        GameObject controls = Popup("UI/Popup/PopupControls", "Ok", "Small");
        controls.AddComponent<PopupConfirmHandler>();
        controls.AddComponent<PopupControlsHandler>();

        GameObject settings = Prefab("UI/Popup/PopupSettings");
        GameObject buttons = UI("Horizontal", UI("Image", settings));
        UI("Image", UI("Sound", buttons), typeof(Image)).transform.parent.gameObject.AddComponent<SettingsAudio>();
        UI("Image", UI("Controls", buttons), typeof(Image)).transform.parent.gameObject.AddComponent<SettingsControls>();
        UI("Image", UI("Feedback", buttons), typeof(Image)).transform.parent.gameObject.AddComponent<SettingsFeedback>();
        settings.AddComponent<PopupSettingsHandler>();

        GameObject rate = Popup("UI/Popup/PopupRate", "Rate", "Later", "Never");
        rate.AddComponent<PopupRateHandler>();

        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<UISceneHandler>();

        UI("Coins", UI("UICoins", UI("Canvas", null, typeof(Canvas))), typeof(Text));
        GameObject transition = UI("CanvasTransition", null, typeof(Canvas));
        GameObject fadeLoad = UI("FadeLoad", transition, typeof(Image));
        foreach (string part in new[] { "Dim", "Text", "Bar", "BarBG" })
            UI(part, fadeLoad, part == "Text" ? typeof(Text) : typeof(Image));
        var loading = transition.AddComponent<LoadingTransition>();
        loading.DoorLeft = UI("DoorLeft", transition, typeof(Image));
        loading.DoorRight = UI("DoorRight", transition, typeof(Image));
        loading.FadeLoad = fadeLoad;
        new GameObject("EventSystem", typeof(EventSystem), typeof(Rewired.Integration.UnityUI.RewiredStandaloneInputModule), typeof(UISelector));
        Engine.Step();
    }

    /// <summary>A popup prefab as PopupConfirmHandler and its kin find it: Image with Title, Text and the buttons; Dim.</summary>
    static GameObject Popup(string path, params string[] buttons)
    {
        GameObject popup = Prefab(path);
        GameObject image = UI("Image", popup, typeof(Image));
        UI("Title", image, typeof(Text));
        UI("Text", image, typeof(Text));
        foreach (string button in buttons)
            UI(button, image, typeof(Button));
        UI("Dim", popup, typeof(Image), typeof(Button));
        return popup;
    }

    static GameObject Prefab(string path)
    {
        var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(RectTransform));
        Resources.Register(path, go);
        return go;
    }

    public static GameObject UI(string name, GameObject parent, params System.Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (var component in components)
            go.AddComponent(component);
        return go;
    }
}
