// Test helpers for the daily rewards: a menu scene with the objects that the daily handlers look up
// and the popups' prefabs, as the scene and the prefabs would hold them; the date UTime answers.
using System;
using System.Collections.Generic;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class DailyScene
{
    /// <summary>The errors and exceptions logged since the last Build.</summary>
    public static readonly List<string> Errors = new List<string>();

    static DailyScene()
    {
        Application.logMessageReceived += (condition, stackTrace, type) =>
        {
            if (type == LogType.Exception || type == LogType.Error) Errors.Add(condition + "\n" + stackTrace);
        };
    }

    /// <summary>Makes the UTime stand-in answer this local date-time.</summary>
    public static void SetNow(DateTime local)
    {
        System.Environment.SetEnvironmentVariable("UTIME_NOW", local.ToUniversalTime().ToString("o"));
    }

    /// <summary>A fresh game at the local date-time now, in the MainMenu scene with its Main Camera
    /// (Camera, AudioManager, UISceneHandler), the coin counter, CanvasTransition, the event system
    /// with UISelector and the popups' prefabs; the ad services started as the splash starts them.</summary>
    public static void Build(DateTime now)
    {
        FreshGame.Start("MainMenu");
        Errors.Clear();
        SetNow(now);
        Prefab("UI/GAv4").AddComponent<GoogleAnalyticsV4>();
        Prefab("Particles/GalakZ/StarPop");
        Prefab("Particles/x2");
        Prefab("UI/NotifIcon");
        Prefab("UI/UISelectorCurrent");
        Prefab("UI/CoinAnim").AddComponent<Image>();
        Prefab("UI/CoinSparks");
        Popup("UI/Popup/PopupNotif");

        var login = Popup("UI/Popup/PopupDailyLogin");
        for (int d = 1; d <= 7; d++)
            Node(login, "Image/Days/" + d + "/Coins", typeof(Text)).transform.parent.gameObject.AddComponent<Image>();
        login.AddComponent<PopupDailyLoginHandler>();

        var quests = Popup("UI/Popup/PopupDailyQuests");
        for (int q = 1; q <= 3; q++)
        {
            Node(quests, "Image/Quests/" + q + "/Coins", typeof(Text)).transform.parent.gameObject.AddComponent<Image>();
            Node(quests, "Image/Quests/" + q + "/Text", typeof(Text));
        }
        quests.AddComponent<PopupDailyQuestsHandler>();

        var roulette = Node(Popup("UI/Popup/PopupRoullete"), "Image/Roullete");
        Node(roulette, "Spinner/Glow");
        for (int p = 0; p <= 5; p++)
            Node(roulette, "Wheel/" + p + (p == 0 ? "/Coins" : "/Text"), typeof(Text)).transform.parent.gameObject.AddComponent<Image>();
        Node(roulette, "Wheel/0/Image", typeof(Image));
        roulette.AddComponent<RoulleteAnimator>();

        var camera = new GameObject("Main Camera", typeof(Camera), typeof(AudioManager), typeof(UISceneHandler));
        camera.tag = "MainCamera";
        Node(null, "Canvas/UICoins/Coins", typeof(Text));
        Node(null, "CanvasTransition", typeof(Canvas));
        new GameObject("GameStage");
        new GameObject("EventSystem", typeof(EventSystem), typeof(RewiredStandaloneInputModule), typeof(UISelector));
        camera.GetComponent<UISceneHandler>().InitializeServices();
        Engine.Step(1f / 60f);
    }

    /// <summary>A button of the menu's canvas with the components an ad button carries and the handler.</summary>
    public static GameObject AdButton(string name, Type handler)
    {
        var button = Node(GameObject.Find("Canvas"), "Buttons/" + name, typeof(Image), typeof(Button), typeof(NotifIconHandler), typeof(AppAds));
        Node(button, "Text", typeof(Text));
        button.AddComponent(handler);
        return button;
    }

    /// <summary>The daily screen: its last-online text and its login and quests buttons, then DailyScreenHandler.</summary>
    public static DailyScreenHandler Screen()
    {
        var screen = Node(GameObject.Find("Canvas"), "DailyScreen");
        Node(screen, "Last", typeof(Text));
        Node(screen, "DailyLogin", typeof(Button), typeof(NotifIconHandler));
        Node(screen, "DailyQuests", typeof(Button), typeof(NotifIconHandler));
        return screen.AddComponent<DailyScreenHandler>();
    }

    /// <summary>The open popup (a child of CanvasTransition) that carries T, or null.</summary>
    public static T Open<T>() where T : Component
    {
        return GameObject.Find("CanvasTransition").GetComponentInChildren<T>();
    }

    static GameObject Prefab(string path)
    {
        var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(RectTransform));
        Resources.Register(path, root);
        return root;
    }

    /// <summary>A popup prefab: Image with Title, Text and an Ok button, Dim, and PopupConfirmHandler.</summary>
    static GameObject Popup(string path)
    {
        var popup = Prefab(path);
        Node(popup, "Image/Title", typeof(Text));
        Node(popup, "Image/Text", typeof(Text));
        Node(popup, "Image/Ok/Text", typeof(Text)).transform.parent.gameObject.AddComponent<Button>();
        Node(popup, "Dim", typeof(Button));
        popup.AddComponent<PopupConfirmHandler>();
        return popup;
    }

    /// <summary>The object at path under parent (a new root when parent is null), made where missing, with the components added.</summary>
    public static GameObject Node(GameObject parent, string path, params Type[] components)
    {
        Transform at = parent == null ? null : parent.transform;
        foreach (string name in path.Split('/'))
        {
            Transform next = at == null ? null : at.Find(name);
            if (next == null)
            {
                next = new GameObject(name, typeof(RectTransform)).transform;
                if (at != null) next.SetParent(at, false);
            }
            at = next;
        }
        foreach (Type t in components)
            at.gameObject.AddComponent(t);
        return at.gameObject;
    }
}
