// Test helper: drives the stand-in's frames until a condition holds.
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
