// Test helpers: drive the stand-in's frames until a condition holds; start a fresh game.
using System;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Frames
{
    /// <summary>Runs frames of deltaTime seconds, sleeping a millisecond between them, until done() or maxFrames.</summary>
    public static void RunUntil(Func<bool> done, int maxFrames = 20000, float deltaTime = 1f / 60f)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (done()) return;
            Engine.Step(deltaTime);
            Thread.Sleep(1);
        }
        Assert.True(done(), "condition not met after " + maxFrames + " frames");
    }
}

public static class FreshGame
{
    /// <summary>A new game process as far as the tests go: an empty data folder, an empty scene,
    /// and the game's singletons forgotten so that the next Instance starts from the saved data.</summary>
    public static string Start(string sceneName = "")
    {
        string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
        System.IO.Directory.CreateDirectory(data);
        System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
        Engine.Reset(sceneName);
        ForgetSingletons();
        return data;
    }

    const System.Reflection.BindingFlags Statics = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;

    // The game's static flags and numbers as a new process has them, read before any test has run a game.
    static readonly System.Collections.Generic.List<System.Tuple<System.Reflection.FieldInfo, object>> s_Fresh = ReadFresh();

    static System.Collections.Generic.List<System.Tuple<System.Reflection.FieldInfo, object>> ReadFresh()
    {
        var fresh = new System.Collections.Generic.List<System.Tuple<System.Reflection.FieldInfo, object>>();
        foreach (Type type in typeof(SaveManager).Assembly.GetTypes())
        {
            if (type.IsGenericTypeDefinition || type.Name.Contains("<")) continue;
            foreach (var field in type.GetFields(Statics))
                if (!field.IsInitOnly && !field.IsLiteral && (field.FieldType.IsPrimitive || field.FieldType.IsEnum || field.FieldType == typeof(string)))
                    fresh.Add(Tuple.Create(field, field.GetValue(null)));
        }
        return fresh;
    }

    /// <summary>Forgets the game's singletons (static _instance or Instance of their own type) and
    /// puts its static flags and numbers back as a new process has them.</summary>
    public static void ForgetSingletons()
    {
        foreach (Type type in typeof(SaveManager).Assembly.GetTypes())
            foreach (var field in type.GetFields(Statics))
                if ((field.Name == "_instance" || field.Name == "Instance") && field.FieldType == type && !field.IsInitOnly)
                    field.SetValue(null, null);
        foreach (var fresh in s_Fresh)
            fresh.Item1.SetValue(null, fresh.Item2);
    }
}
