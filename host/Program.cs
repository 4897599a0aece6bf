/*
 * The start: does Unity's part for the first scene and no more. It builds the first scene's
 * objects, runs frames in real time until the game loads its next scene, prints the game's log
 * and that scene's name, saves PlayerPrefs and exits 0 (1 if no scene was loaded in time).
 */
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        Application.logMessageReceived += (condition, stackTrace, type) =>
        {
            Console.WriteLine(type == LogType.Log ? condition : type + ": " + condition + (type == LogType.Exception ? "\n" + stackTrace : ""));
        };
        string next = Run(() => { Engine.Step(); Thread.Sleep(16); }, 60f);
        PlayerPrefs.Save();
        if (next == null)
        {
            Console.WriteLine("No scene was loaded.");
            return 1;
        }
        Console.WriteLine("Scene loaded: " + next);
        return 0;
    }

    /// <summary>Builds the first scene and runs frames until another scene is active; gives its name, or null after timeoutSeconds of game time.</summary>
    public static string Run(Action frame, float timeoutSeconds)
    {
        Engine.Reset(FirstScene.Name);
        FirstScene.Build();
        float start = Time.unscaledTime;
        while (Time.unscaledTime - start < timeoutSeconds)
        {
            frame();
            string active = SceneManager.GetActiveScene().name;
            if (active != FirstScene.Name) return active;
        }
        return null;
    }
}
