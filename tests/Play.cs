using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Each game is a new world in the engine stand-in, which is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scenes with its commands, as a player would.
/// </summary>
internal static class Play
{
    public static Host Game(int seed, params string[] lines)
    {
        var host = new Host(seed);
        host.Run(lines);
        return host;
    }

    /// <summary>
    /// In Level1 with the players joined; in the works column each player's worker faces a vehicle.
    /// </summary>
    public static Host Level(int seed, int players = 2)
    {
        var host = Game(seed, Enumerable.Range(1, players).Select(p => $"join P{p}").ToArray());
        host.Run("press 1 Start", "wait 0.1");
        return host;
    }

    /// <summary>
    /// Every player presses Use, and the one now driving the named vehicle is returned (1 is the first).
    /// </summary>
    public static int Board(Host host, string vehicle)
    {
        for (var p = 1; p <= host.Players.Count; ++p)
        {
            host.Run($"press {p} Use");
        }
        host.Run("wait 0.1");
        return Enumerable.Range(1, host.Players.Count).First(p => Pawn(host, p).name == vehicle);
    }

    /// <summary>
    /// Player 1, driving the truck from where it stands, parks it on the lane in front of the car spawner.
    /// </summary>
    public static void ParkTruck(Host host) => host.Run("hold 1 Throttle 1", "wait 1.8", "hold 1 Throttle 0");

    public static PawnControl Pawn(Host host, int player) => host.Players[player - 1].GetComponent<PlayerController>().PossessedPawn;

    public static GameObject Find(string name) => Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name)?.gameObject;
    public static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

    /// <summary>
    /// Runs frames until done, for at most the given game time.
    /// </summary>
    public static void Until(Host host, Func<bool> done, float seconds = 30)
    {
        for (var frames = seconds / Time.fixedDeltaTime; frames > 0 && !done(); --frames)
        {
            host.Run("wait 0.02");
        }
        Assert.True(done());
    }

    /// <summary>
    /// What Debug printed while the action ran.
    /// </summary>
    public static string Log(Action action)
    {
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }
}
