// The objects that the achievement and games-service handlers look up, as the scenes and prefabs
// would hold them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class AchievementScene
{
    public static GameObject UI(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    public static void Steps(int frames)
    {
        for (int i = 0; i < frames; i++) Engine.Step(1f / 60f);
    }

    /// <summary>A prefab: registered first, so that none of its behaviours wakes.</summary>
    public static GameObject Prefab(string path, Action<GameObject> build)
    {
        var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(RectTransform));
        Resources.Register(path, go);
        build(go);
        return go;
    }

    /// <summary>One slot of the achievements list, with the texts that UpdatePrefab fills.</summary>
    public static void RegisterSlot()
    {
        Prefab("UI/AchievementSlot", slot =>
        {
            UI("Name", slot, typeof(Text));
            UI("Description", slot, typeof(Text));
            UI("Progress", slot, typeof(Text));
        });
    }

    public static void RegisterAnalytics()
    {
        Prefab("UI/GAv4", go => go.AddComponent<GoogleAnalyticsV4>());
    }

    /// <summary>The texts of a list slot: name, description and progress.</summary>
    public static string Texts(Transform slot)
    {
        var parts = new List<string>();
        foreach (string child in new[] { "Name", "Description", "Progress" })
            parts.Add(slot.Find(child).GetComponent<Text>().text);
        return string.Join(" | ", parts);
    }
}
