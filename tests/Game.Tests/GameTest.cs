using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the game through the example's host from a fresh world, with its own
/// PlayerPrefs file (GAME_PREFS) and the default platform unless it asks for another.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_PREFS", prefs);
        Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
        Environment.SetEnvironmentVariable("GAME_SEED", null);
    }

    /// <summary>Starts (or restarts, keeping the PlayerPrefs file) the example at its first scene.</summary>
    protected string Start(string scene = "prestart", string platform = null)
    {
        Environment.SetEnvironmentVariable("GAME_PLATFORM", platform);
        Host.Start(scene);
        return Host.Screen();
    }

    protected static string Run(string commands)
    {
        return Host.Run(commands);
    }

    protected static T Find<T>(string name) where T : Component
    {
        return Host.Find<T>(name, c => true);
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        File.Delete(prefs);
    }
}
