using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the scene through the engine stand-in as the start does, and drives it as a player would.
public static class Game
{
    public static string Load(int seed = 1, string save = null, bool play = true)
    {
        Host.Unload();
        // The game's servers are reached only through a proxy on this machine; with none running, requests fail at once.
        if (System.Environment.GetEnvironmentVariable("http_proxy") == null)
            System.Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
        save = save ?? Path.Combine(Path.GetTempPath(), "roguetest-" + Path.GetRandomFileName());
        Directory.CreateDirectory(save);
        Application.persistentDataPath = save;
        Random.InitState(seed);
        Host.LoadScene(SceneBuilder.Build);
        Host.Run(1f);
        if (play) Tap("Play");
        return save;
    }

    public static GameController GC => GameController.instance;
    public static Player Hero => GameController.instance.player;
    public static Node NodeAt(int x, int y) => GC.grid.NodeFromCoordinates(x, y);

    public static void Tap(string button, float seconds = 1f)
    {
        Assert.True(Host.TapButton(button), "no button " + button + " on screen");
        Host.Run(seconds);
    }

    // A swipe of one step, then time for the monsters' turn.
    public static void Swipe(int dx, int dy, float seconds = 1f)
    {
        Host.RunUntil(() => !GC.turnController.processing, 3f);
        Host.Swipe(new Vector2(dx * 100f, dy * 100f));
        Host.Run(seconds);
    }

    // The HUD log lines now on screen.
    public static List<string> Log() =>
        GC.hud.logTextContainer.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToList();

    public static bool Open(string view) =>
        Host.SceneObjects.Any(o => o.name == view && o.activeInHierarchy);
}
