/*
 * Drives whole games through the Play helpers and checks the flow from the frontend join screen
 * into the levels and back to the menu. Each test starts a fresh game from a seed and feeds it
 * join, press, hold and wait commands. It then checks scene names, named objects, the music source
 * and text captured from the log. Several tests count CarDespawnEvent notifications through
 * EventManager to know how many cars have cleared before checking for a win or a loss.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FlowTests
{
    [Fact]
    public void JoinedPlayersAreListedInOrderAndSurviveIntoTheLevel()
    {
        var host = Play.Game(1, "join PadA", "join PadB");
        // Joined players are listed in join order below the prompt, so PadA becomes Player 1 and
        // PadB becomes Player 2.
        Assert.Equal("Press Any Button To Join\nPlayer 1: PadA\nPlayer 2: PadB", Play.Find("Frontend UI").GetComponent<Text>().text);
        host.Run("press 2 Start", "wait 0.1");
        Assert.Equal("Level1", host.Scene);
        // A destroyed Unity object converts to false, so this checks that each joined player
        // object survived the scene change.
        Assert.All(host.Players, player => Assert.True(player));
        Assert.Equal(2, PlayerController.ActivePlayerControllers.Count);
    }

    [Fact]
    public void StartClosesJoiningAndDoesNothingInALevel()
    {
        // PadB joins only after Start, so PadA should be the only player.
        var host = Play.Game(1, "join PadA", "press 1 Start", "join PadB", "wait 0.1");
        Assert.Single(host.Players);
        var worker = Play.Pawn(host, 1);
        // The worker is taken before Start is pressed again, so it can be checked afterwards.
        host.Run("press 1 Start", "wait 0.1");
        // Loading the level again would have destroyed the worker.
        Assert.True(worker);
    }

    [Fact]
    public void FrontendShowsOneCharacterPickedAtRandom()
    {
        // The Select is lazy, so the six games only run when Distinct enumerates them in the last
        // assertion. Across those seeds both character prefabs must appear.
        var shown = Enumerable.Range(1, 6).Select(seed =>
        {
            Play.Game(seed);
            var spawn = Play.Find("Character Selection").transform;
            Assert.Equal(1, spawn.childCount);
            Assert.Null(spawn.GetComponent<CharacterSelectionSpawn>());
            return spawn.GetChild(0).name;
        });
        Assert.Equal(new[] { "Character A(Clone)", "Character B(Clone)" }, shown.Distinct().OrderBy(name => name));
    }

    [Fact]
    public void WinsAfterMoreThanTheRequiredCarsMoveThroughTheLevelsToTheMenuWithTheMusicCarryingOn()
    {
        var host = Play.Game(1, "join PadA");
        var music = Play.Find("Game").GetComponent<AudioSource>();
        Assert.Equal("Frontend Music", music.clip.name);
        var removed = 0;
        // The listener stays registered for the rest of the game and counts every car removal.
        EventManager.Instance.AddListener<CarDespawnEvent>(e => ++removed);
        host.Run("press 1 Start");
        Play.Until(host, () => removed == 3);
        host.Run("wait 0.5");
        // Three removals are not yet enough: half a second later there is still no win message.
        Assert.Null(Play.Find("Win Message"));
        Play.Until(host, () => removed == 4);
        Assert.Equal("Level Music", music.clip.name);
        // After the fourth removal, Level1 stays loaded with the win message for at least 2.9 s,
        // and Level2 has loaded by 3.1 s.
        host.Run("wait 2.9");
        Assert.Equal("Level1", host.Scene);
        Assert.NotNull(Play.Find("Win Message"));
        host.Run("wait 0.2");
        Assert.Equal("Level2", host.Scene);
        // The level clip carries on across the level change instead of restarting, so its time is
        // already past 18 s.
        Assert.True(music.isPlaying && music.clip.name == "Level Music" && music.time > 18);
        Play.Until(host, () => host.Scene == "Frontend");
        host.Run("wait 0.1");
        // Back at the frontend, the frontend clip starts again from the beginning.
        Assert.True(music.isPlaying && music.clip.name == "Frontend Music" && music.time < 1);
    }

    [Fact]
    public void ACarHeldInTheSpawnAreaLosesOnceThenTheMenuLoads()
    {
        var host = Play.Level(1, 1);
        Play.Board(host, "Dump Truck");
        Play.ParkTruck(host);
        var log = Play.Log(() =>
        {
            // The search waits up to ten seconds for the loss. The whole capture must contain "You
            // lose!" exactly once, even though the truck keeps blocking the lane until the menu
            // loads.
            Play.Until(host, () => Play.Find("Lose Message") != null, 10);
            host.Run("wait 2.9");
            Assert.Equal("Level1", host.Scene);
            host.Run("wait 0.2");
        });
        Assert.Single(Regex.Matches(log, "You lose!"));
        Assert.Equal("Frontend", host.Scene);
    }

    [Fact]
    public void ANewGameAfterALossCountsItsCarsAfresh()
    {
        var host = Play.Level(1, 1);
        var removed = 0;
        EventManager.Instance.AddListener<CarDespawnEvent>(e => ++removed);
        Play.Until(host, () => removed == 2);
        Play.Board(host, "Dump Truck");
        Play.ParkTruck(host);
        // A fresh player then starts a new game from the menu.
        Play.Until(host, () => host.Scene == "Frontend", 10);
        host.Run("join PadB", "press 2 Start");
        var lost = removed;
        // Three removals counted after the loss must not bring a win, so the two cars from before
        // the loss were not carried over.
        Play.Until(host, () => removed == lost + 3);
        host.Run("wait 0.1");
        Assert.Equal("Level1", host.Scene);
        Assert.Null(Play.Find("Win Message"));
    }

    [Fact]
    public void ACarStuckDuringTheWinWaitDoesNotAlsoLose()
    {
        var host = Play.Level(1, 1);
        var removed = 0;
        EventManager.Instance.AddListener<CarDespawnEvent>(e => ++removed);
        Play.Board(host, "Dump Truck");
        Play.Until(host, () => removed == 3);
        // Parked before the next car leaves the spawner.
        Play.ParkTruck(host);
        // Level2 must load within ten seconds with no loss printed. It must still be loaded 3.5 s
        // later, so no delayed loss sends the game back to the menu.
        var log = Play.Log(() => Play.Until(host, () => host.Scene == "Level2", 10));
        Assert.DoesNotContain("You lose!", log);
        host.Run("wait 3.5");
        Assert.Equal("Level2", host.Scene);
    }
}
