using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandIn;

/// <summary>
/// Starts the example's menu scene as the program does, over a save file of the test's own, and
/// puts back what a test may change (demo build, screen reader, refresh rate).
/// </summary>
public abstract class MenuSceneFixture : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "menu-" + Guid.NewGuid().ToString("N"));

    protected string SavePath => Path.Combine(_dir, "save.json");

    protected MenuSceneFixture(string save = "{}")
    {
        Directory.CreateDirectory(_dir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", _dir);
        File.WriteAllText(SavePath, save);
        Start();
    }

    protected static void Start()
    {
        Host.Reset();
        Host.RegisterScene("menu", MenuScene.Build);
        Host.Boot(typeof(GlobalAutoLoad).Assembly, "menu");
        Host.Run(2);
    }

    public void Dispose()
    {
        // Saves are written one after another: once this one is written, none is left to write.
        GlobalAutoLoad.SaveAsync().Wait();
        Host.Reset();
        GlobalAutoLoad.IsDemo = false;
        UAP_AccessibilityManager.Active = false;
        Screen.refreshRate = new RefreshRate { numerator = 60, denominator = 1 };
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        Directory.Delete(_dir, true);
    }

    /// <summary>Goes to the menu and waits for the transition to end.</summary>
    protected static void Open(string menu)
    {
        MenuButton.ClickHandler("switch_" + menu);
        Host.Run(40);
    }

    /// <summary>Presses the action (a direction for Navigate) for one frame, then releases it.</summary>
    internal static void Tap(string action, Vector2? value = null)
    {
        Host.SetInput(action, value ?? Vector2.right);
        Host.Step();
        Host.SetInput(action, Vector2.zero);
        Host.Step();
    }

    /// <summary>Selects the object and submits it, as a player pressing it.</summary>
    protected static void Press(Component c)
    {
        EventSystem.current.SetSelectedGameObject(c.gameObject);
        Tap("Submit");
    }

    protected static T Find<T>(string name) => Host.FindAll<T>().First(c => ((Component)(object)c).name == name);

    protected static GameObject Selected => EventSystem.current.currentSelectedGameObject;

    protected static int Logged(string text) => Host.Log.Count(l => l.Contains(text));
}
