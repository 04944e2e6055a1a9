// Base of the tests: a fresh engine, the host's scenes and a prefs file of the test's own, the
// main menu loaded as the program starts, and the host's commands to play the game.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected static readonly string prefsFile = Path.Combine(Path.GetTempPath(), "weltadex-tests-" + Environment.ProcessId + ".prefs");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PREFS_FILE", prefsFile);
        File.Delete(prefsFile);
        Engine.Reset();
        Host.Reset();
        Host.realTime = false;
        Host.echo = false;
        Engine.throwExceptions = true;
        WeltadexGameMenu.hideInCountdown = 0;   // a static that a test ended during a load would leave set
        Scenes.Register();
        Engine.LoadScene("mainMenu");
        Host.Frames(2);
    }

    /// <summary>Runs host commands, one a line.</summary>
    protected static void Run(string commands)
    {
        foreach (string line in commands.Split('\n')) Host.Execute(line);
    }

    /// <summary>Clicks Play on the menu and waits until the level runs with the menu hidden.</summary>
    protected static void Play()
    {
        Run("click play\nwait 1");
    }

    public void Dispose()
    {
        Engine.throwExceptions = false;
        File.Delete(prefsFile);
    }
}
