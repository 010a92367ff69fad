using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Stubs;
using UnityEngine;
using Xunit;

// The game keeps singletons, as under Unity: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scene in this process, as a new launch of the app would.</summary>
static class Launch
{
    static readonly TimeServer time = new TimeServer();
    public static readonly AdServer adServer = new AdServer();
    public static readonly string timeServerUrl = time.Url + "/actualtime.cgi";
    static readonly string prefsFile = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid() + ".json");

    static Launch()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
    }

    /// <summary>The first start of a new install.</summary>
    public static GameScene Fresh(string ads = null)
    {
        File.Delete(prefsFile);
        return Again(ads);
    }

    /// <summary>Starts again with what the last run saved.</summary>
    public static GameScene Again(string ads = null)
    {
        Engine.Reset();
        MissionManager.timeServerUrl = timeServerUrl;
        GameScene scene = new GameScene(ads ?? adServer.Url);
        scene.Run(0.1f);
        return scene;
    }

    /// <summary>Stops the AI players, for a round no one else can cut.</summary>
    public static void AiOff(GameScene scene)
    {
        foreach (Player ai in scene.game.aiPlayerList) ai.gameObject.SetActive(false);
    }

    public static void Steer(GameScene scene, float x, float y, float seconds)
    {
        scene.Drag(150 + 100 * x, 150 + 100 * y);
        scene.Run(seconds);
    }

    /// <summary>Out of the base to the right and round back into it from above.</summary>
    public static void CaptureLoop(GameScene scene)
    {
        Steer(scene, 1, 0, 1.5f);
        Steer(scene, 0, 1, 1f);
        Steer(scene, -1, 0, 1.5f);
        Steer(scene, 0, -1, 1.2f);
    }

    /// <summary>Runs the game with the player put back on a cell of its base before each frame.</summary>
    public static void Hold(GameScene scene, float seconds)
    {
        for (int frame = 0; frame < Math.Round(seconds * 60); frame++)
        {
            scene.player.transform.position = Centre(scene.player.base_grids[0]);
            scene.Run(1 / 60f);
        }
    }

    public static Vector3 Centre(GridProperties cell) =>
        HexMap.Instance.HexOffset(cell.point.i - HexMap.Instance.MAP_SIZE / 2, cell.point.j - HexMap.Instance.MAP_SIZE / 2);

    /// <summary>Puts the player from inside its base onto an AI player's trail, which cuts it.</summary>
    public static Player CutAnAiTrail(GameScene scene)
    {
        Player ai = null;
        for (int i = 0; i < 1200 && ai == null; i++)
        {
            Hold(scene, 1 / 60f);
            ai = scene.game.aiPlayerList.FirstOrDefault(p => p.on_air_grids.Count > 2);
        }
        scene.player.transform.position = Centre(ai.on_air_grids[1]);
        scene.Run(1 / 60f);
        return ai;
    }

    /// <summary>An address on this machine where nothing listens.</summary>
    public static string ClosedPort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return url;
    }

    public static UnityEngine.UI.Text Text(string name) =>
        Engine.FindAll<UnityEngine.UI.Text>().First(t => t.gameObject.name == name);

    public static string Output(Action act)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { act(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }
}
