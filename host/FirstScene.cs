/*
 * The first scene, as Unity would load it: the objects that SplashScreenHandler and
 * UISceneHandler look up. Main Camera (tagged MainCamera) with Camera and UISceneHandler; the
 * splash canvas with SplashScreenHandler and its Background, Version and Gaming children;
 * CanvasTransition with LoadingTransition, its doors and the FadeLoad panel with the children that
 * LoadingTransition finds. The one prefab the start loads, the analytics object UI/GAv4, is
 * registered with Resources.
 */
using UnityEngine;
using UnityEngine.UI;

public static class FirstScene
{
    public const string Name = "Splash";

    public static void Build()
    {
        var analytics = new GameObject("GAv4");
        Resources.Register("UI/GAv4", analytics);
        analytics.AddComponent<GoogleAnalyticsV4>();

        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<UISceneHandler>();

        var splash = UIObject("CanvasSplash", null, typeof(Canvas));
        UIObject("Background", splash, typeof(Image));
        UIObject("Version", splash, typeof(Text));
        UIObject("Gaming", splash, typeof(Image));
        splash.AddComponent<SplashScreenHandler>();

        var transition = UIObject("CanvasTransition", null, typeof(Canvas));
        var doorLeft = UIObject("DoorLeft", transition, typeof(Image));
        var doorRight = UIObject("DoorRight", transition, typeof(Image));
        var fadeLoad = UIObject("FadeLoad", transition, typeof(Image));
        UIObject("Dim", fadeLoad, typeof(Image));
        UIObject("Text", fadeLoad, typeof(Text));
        UIObject("Bar", fadeLoad, typeof(Image));
        UIObject("BarBG", fadeLoad, typeof(Image));
        var loading = transition.AddComponent<LoadingTransition>();
        loading.DoorLeft = doorLeft;
        loading.DoorRight = doorRight;
        loading.FadeLoad = fadeLoad;
    }

    static GameObject UIObject(string name, GameObject parent, System.Type component)
    {
        var go = new GameObject(name, typeof(RectTransform), component);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }
}
