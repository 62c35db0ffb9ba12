using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A game started from a fresh save folder and engine, driven through the player as a person would.
/// </summary>
public sealed class GameSession : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();

    public string DataPath { get; } = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    public GameSession()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("NETWORK_REACHABILITY", null);
        Console.SetOut(output);
        Engine.Reset();
        Player.Start();
        Started = output.ToString();
    }

    /// <summary>
    /// What the first start printed.
    /// </summary>
    public string Started { get; }

    /// <summary>
    /// Performs the actions, one a line as typed, and returns what was printed meanwhile.
    /// </summary>
    public string Do(params string[] actions)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string action in actions)
        {
            Player.Perform(action);
        }
        return output.ToString().Substring(start);
    }

    /// <summary>
    /// A first start on the device save, up to the main screen.
    /// </summary>
    public string ToMainScreen()
    {
        return Do("IdentityModePopup.LocalModeButtonAction", "SplashScreen.TapButtonAction");
    }

    /// <summary>
    /// Quits, lets the change edit the saved progress, and starts again; returns the start's print.
    /// </summary>
    public string Restart(Action<PersistentData> change = null)
    {
        Engine.Quit();
        if (change != null)
        {
            PersistentData data = Save;
            change(data);
            File.WriteAllText(Path.Combine(DataPath, "save.json"), JsonUtility.ToJson(data));
        }
        int start = output.GetStringBuilder().Length;
        Engine.Reset();
        Player.Start();
        return output.ToString().Substring(start);
    }

    public PersistentData Save => JsonUtility.FromJson<PersistentData>(File.ReadAllText(Path.Combine(DataPath, "save.json")));

    public GameManager Game => GameManager.Instance;

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(console);
        Directory.Delete(DataPath, true);
    }
}
