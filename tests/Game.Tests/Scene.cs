using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the scene that GameBootstrap builds, and reads it as the host does.</summary>
static class Scene
{
    public static readonly string Content = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

    /// <summary>Loads scene 0 afresh, with saves in a new temporary folder unless one is given.</summary>
    public static GameManager Start(string dataPath = null, string content = null)
    {
        Engine.DataPath = dataPath ?? Directory.CreateTempSubdirectory("game-tests").FullName;
        Engine.StreamingAssetsPath = content ?? Content;
        Engine.Start(typeof(GameBootstrap).Assembly);
        return GameManager.Instance;
    }

    public static Transform Player => GameObject.FindGameObjectWithTag("Player").transform;
    public static Health PlayerHealth => Player.GetComponent<Health>();

    /// <summary>The text of every active Text, a line each.</summary>
    public static string Screen => string.Join("\n", UnityEngine.Object.FindObjectsOfType<Text>().Select(t => t.text));

    /// <summary>Puts the player at a point, facing +z, for the test's walk to start from.</summary>
    public static void PlaceAt(Vector3 position)
    {
        Player.position = position;
        Player.rotation = Quaternion.identity;
        Engine.Frame();
    }

    /// <summary>What Debug.Log printed while the action ran.</summary>
    public static string Log(Action action)
    {
        var old = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); } finally { Console.SetOut(old); }
        return log.ToString();
    }
}
