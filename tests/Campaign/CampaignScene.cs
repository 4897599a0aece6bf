// Test helpers: the scene objects and prefabs that the campaign's handlers look up, as the scenes would hold them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class CampaignScene
{
    /// <summary>A fresh game with the objects every campaign scene holds: Main Camera (UISceneHandler,
    /// AudioManager), the event system with UISelector, Canvas with the coins and the spinner,
    /// CanvasTransition with LoadingTransition, CanvasDialog; the dialog, notice and coin prefabs registered.
    /// Errors and exceptions logged are kept until the next Start.</summary>
    public static void Start(string sceneName)
    {
        FreshGame.Start(sceneName);
        Errors.Clear();
        if (!s_Listening) Application.logMessageReceived += (condition, stackTrace, type) =>
        {
            if (type == LogType.Exception || type == LogType.Error) Errors.Add(condition + "\n" + stackTrace);
        };
        s_Listening = true;
        Build();
    }

    /// <summary>The objects and prefabs of Start, in the scene loaded now.</summary>
    public static void Build()
    {
        Prefab("UI/GAv4", typeof(GoogleAnalyticsV4));
        Prefab("UI/UISelectorCurrent", typeof(RectTransform));
        Prefab("UI/CoinAnim", typeof(Image));
        Prefab("UI/CoinSparks", typeof(Image));
        DialogPrefab();
        PopupPrefab("UI/Popup/PopupNotif");
        PopupPrefab("UI/Popup/PopupDailyQuests");

        var camera = new GameObject("Main Camera", typeof(Camera), typeof(AudioManager), typeof(UISceneHandler));
        camera.tag = "MainCamera";
        new GameObject("EventSystem", typeof(EventSystem), typeof(Rewired.Integration.UnityUI.RewiredStandaloneInputModule), typeof(UISelector));

        var canvas = UI("Canvas", null, typeof(Canvas));
        UI("Coins", UI("UICoins", canvas), typeof(Text));
        UI("Spinner", canvas, typeof(Image)).SetActive(false);

        var transition = UI("CanvasTransition", null, typeof(Canvas));
        var fadeLoad = UI("FadeLoad", transition, typeof(Image));
        foreach (string part in new[] { "Dim", "Bar", "BarBG" }) UI(part, fadeLoad, typeof(Image));
        UI("Text", fadeLoad, typeof(Text));
        var loading = transition.AddComponent<LoadingTransition>();
        loading.DoorLeft = UI("DoorLeft", transition, typeof(Image));
        loading.DoorRight = UI("DoorRight", transition, typeof(Image));
        loading.FadeLoad = fadeLoad;

        UI("CanvasDialog", null, typeof(Canvas));
        Engine.Step(1f / 60f);
    }

    public static readonly List<string> Errors = new List<string>();

    /// <summary>Fails with the logged errors, if any.</summary>
    public static void NoErrors()
    {
        Xunit.Assert.True(Errors.Count == 0, string.Join("\n", Errors));
    }
    static bool s_Listening;

    public static GameObject UI(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>Registers an empty prefab at path, then adds its components (none of them wakes).</summary>
    public static GameObject Prefab(string path, params Type[] components)
    {
        var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(RectTransform));
        Resources.Register(path, go);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>The alien prefab that GameManager.CreateAlien clones (inactive, so that nothing wakes): HeadRotation/PlayerSprite with its animator and sprite.</summary>
    public static void PlayerPrefab()
    {
        var player = new GameObject("PlayerSprite");
        player.SetActive(false);
        var head = new GameObject("HeadRotation");
        head.transform.SetParent(player.transform);
        new GameObject("PlayerSprite", typeof(Animator), typeof(SpriteRenderer)).transform.SetParent(head.transform);
        Resources.Register("PlayerSprite", player);
        player.AddComponent<CharControl>();
        player.AddComponent<PreloadInterface>();
    }

    /// <summary>A popup prefab as PopupConfirmHandler finds it: Dim (a button), Image with Title, Text and Ok.</summary>
    public static GameObject PopupPrefab(string path, params Type[] handlers)
    {
        var popup = Prefab(path);
        UI("Dim", popup, typeof(Image), typeof(Button));
        var image = UI("Image", popup, typeof(Image));
        UI("Title", image, typeof(Text));
        UI("Text", image, typeof(Text));
        UI("Ok", image, typeof(Image), typeof(Button));
        popup.AddComponent<PopupConfirmHandler>();
        foreach (Type t in handlers) popup.AddComponent(t);
        return popup;
    }

    /// <summary>The dialog prefab that DialogManager instantiates: Dim, Box with Avatar, Text and Arrow.</summary>
    static void DialogPrefab()
    {
        var dialog = Prefab("UI/Dialog/Dialog");
        UI("Dim", dialog, typeof(Image));
        var box = UI("Box", dialog, typeof(Image), typeof(Button));
        UI("Avatar", box, typeof(Image));
        UI("Text", box, typeof(Text));
        UI("Arrow", box, typeof(Image));
        foreach (Type t in new[] { typeof(Image), typeof(Button), typeof(EventTrigger), typeof(GenericButton), typeof(DialogBoxHandler) }) dialog.AddComponent(t);
    }

    /// <summary>The dialogs under CanvasDialog, those waiting their turn too.</summary>
    public static List<DialogBoxHandler> Dialogs()
    {
        return new List<DialogBoxHandler>(GameObject.Find("CanvasDialog").GetComponentsInChildren<DialogBoxHandler>(true));
    }
}
