/*
 * Exercises the works column of Level1. Workers spawn one per player and walk with Steer. Use
 * boards and leaves vehicles, Throttle and Steer drive the truck, and Apparatus moves its arm.
 * Gravel is loaded, tipped and rolled flat over potholes, and the camera frames the players. Each
 * test starts from Play.Level, which joins the players and presses Start, then checks positions,
 * angles, audio sources and counts of objects found by name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class WorksTests
{
    [Fact]
    public void EachPlayerGetsAWorkerAtADifferentSpawner()
    {
        // Each game takes three player indexes, so the two games give spawner 1 indexes of both parities.
        foreach (var game in new[] { 1, 2 })
        {
            // With two players, the two workers must be walking pawns standing exactly on the two
            // spawner positions, one at each, compared after sorting by z.
            var host = Play.Level(1);
            var spawners = Object.FindObjectsOfType<PawnSpawner>().ToDictionary(s => s.name, s => s.transform.position);
            var workers = new[] { Play.Pawn(host, 1), Play.Pawn(host, 2) };
            Assert.All(workers, worker => Assert.NotNull(worker.GetComponent<WalkingPawn>()));
            Assert.Equal(spawners.Values.OrderBy(p => p.z), workers.Select(w => w.transform.position).OrderBy(p => p.z));
            // Spawner 1 gives the prefab at the player's index, of Worker A and B.
            var indexed = workers.Single(w => w.transform.position == spawners["Pawn Spawner 1"]);
            // An even player index gets Worker A and an odd one gets Worker B.
            Assert.Equal(indexed.OwningPlayerIndex % 2 == 0 ? "Worker A(Clone)" : "Worker B(Clone)", indexed.name);
        }
    }

    [Fact]
    public void TooFewSpawnersAreReusedWithAnErrorAndAVehicleTakesOneDriver()
    {
        var host = Play.Game(1, "join PadA", "join PadB", "join PadC");
        // Three players but two spawners: the reuse error is logged and two workers share a
        // position, which leaves two distinct positions.
        var log = Play.Log(() => host.Run("press 1 Start", "wait 0.1"));
        Assert.Contains("Not enough spawners for players! Reusing", log);
        Assert.Equal(2, Enumerable.Range(1, 3).Select(p => Play.Pawn(host, p).transform.position).Distinct().Count());
        // All three press Use. Three distinct pawns with exactly one active walker left means two
        // vehicles took one driver each.
        host.Run("press 1 Use", "press 2 Use", "press 3 Use", "wait 0.1");
        var pawns = Enumerable.Range(1, 3).Select(p => Play.Pawn(host, p)).ToList();
        Assert.Equal(3, pawns.Distinct().Count());
        Assert.Single(pawns, pawn => pawn.GetComponent<WalkingPawn>() && pawn.gameObject.activeSelf);
    }

    [Fact]
    public void HeldSteerWalksTheWorkerThatWayAndReleaseStopsIt()
    {
        var host = Play.Level(1, 1);
        var worker = Play.Pawn(host, 1).transform;
        var start = worker.position;
        host.Run("hold 1 Steer 1 0", "wait 1");
        // Holding Steer 1 0 moves the worker 9 to 10 units along +x in one second and turns it to
        // face +x.
        Assert.InRange(worker.position.x - start.x, 9, 10);
        Assert.Equal(Vector3.right, worker.forward);
        // After release and a short settle, the position no longer changes over the next half
        // second.
        host.Run("hold 1 Steer 0 0", "wait 0.1");
        var stopped = worker.position;
        host.Run("wait 0.5");
        Assert.Equal(stopped, worker.position);
    }

    [Fact]
    public void UseBoardsTheVehicleInFrontAndUseAgainLeavesBesideIt()
    {
        var host = Play.Level(1, 1);
        var worker = Play.Pawn(host, 1);
        var truck = Play.Find("Dump Truck");
        // Use hides the worker and makes the truck the possessed pawn. A second Use restores the
        // worker exactly 2.5 units to the truck's +x side.
        host.Run("press 1 Use", "wait 0.1");
        Assert.False(worker.gameObject.activeSelf);
        Assert.Equal(truck.GetComponent<PawnControl>(), Play.Pawn(host, 1));
        host.Run("press 1 Use", "wait 0.1");
        Assert.True(worker.gameObject.activeSelf);
        Assert.Equal(worker, Play.Pawn(host, 1));
        Assert.Equal(truck.transform.position + new Vector3(2.5f, 0, 0), worker.transform.position);
    }

    [Fact]
    public void AfterLeavingAVehicleUseBoardsOnlyOneOfTwoInReach()
    {
        var host = Play.Level(1, 1);
        var roller = Play.Find("Roller");
        // Boarding and leaving the truck first leaves the worker standing beside it.
        host.Run("press 1 Use", "wait 0.1", "press 1 Use", "wait 0.1");
        // Parks the roller beside the truck; the worker walks round to face the gap between their fronts.
        roller.transform.position = new Vector3(-14.4f, 0, 8);
        host.Run("hold 1 Steer 0 -1", "wait 0.14", "hold 1 Steer -1 0", "wait 0.12", "hold 1 Steer 0 1", "wait 0.02", "hold 1 Steer 0 0", "wait 0.1");
        host.Run("press 1 Use", "wait 0.1");
        var vehicles = new[] { Play.Find("Dump Truck"), roller };
        // With both vehicles in reach, Use must pick one of them, and only the chosen one plays
        // its engine.
        Assert.Contains(Play.Pawn(host, 1).gameObject, vehicles);
        // A vehicle's engine runs while it has a driver.
        Assert.Single(vehicles, vehicle => vehicle.transform.FindRecursive("Engine").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void ThrottleAndSteerDriveTheTruckWithItsWheelsAndThePlayersEngineLoop()
    {
        var host = Play.Level(1, 1);
        Play.Board(host, "Dump Truck");
        var truck = Play.Find("Dump Truck").transform;
        var engine = truck.FindRecursive("Engine").GetComponent<AudioSource>();
        // The clip follows the player index: an even index gets Engine 1 and an odd index Engine
        // 2. The horn below uses the same rule.
        Assert.Equal($"Engine {Play.Pawn(host, 1).OwningPlayerIndex % 2 + 1}", engine.clip.name);
        host.Run("hold 1 Throttle 1", "hold 1 Steer 1 0", "wait 1");
        // Throttle drives the truck toward negative z from z 8, covering 2 to 2.5 units in a
        // second. Steer 1 turns its nose toward negative x.
        Assert.InRange(8 - truck.position.z, 2, 2.5);
        Assert.True(truck.forward.x < -0.1f);
        // Steering turns WHEELP_FS about y, and driving spins WHEELC about x.
        Assert.NotEqual(0, truck.FindRecursive("WHEELP_FS").localEulerAngles.y);
        Assert.NotEqual(0, truck.FindRecursive("WHEELC").localEulerAngles.x);
        Assert.True(engine.isPlaying && engine.pitch > 1.5f);
        host.Run("press 1 Horn", "wait 0.1");
        var horn = truck.FindRecursive("SFX").GetComponent<AudioSource>();
        Assert.True(horn.isPlaying);
        Assert.Equal($"Horn {Play.Pawn(host, 1).OwningPlayerIndex % 2 + 1}", horn.clip.name);
        host.Run("press 1 Use", "wait 0.1");
        Assert.False(engine.isPlaying);
    }

    [Fact]
    public void ThrottleRampsToTopSpeedAndReverseHoldsItsOwnLimit()
    {
        var host = Play.Level(1, 1);
        Play.Board(host, "Dump Truck");
        var truck = Play.Find("Dump Truck").transform;
        // Returns the distance covered toward negative z, so forward travel is positive.
        float Travel(string seconds)
        {
            var from = truck.position.z;
            host.Run($"wait {seconds}");
            return from - truck.position.z;
        }
        host.Run("hold 1 Throttle 1");
        // Speed ramps up, so the first 0.2 s covers only 0.05 to 0.15 units. A second later the
        // truck holds about 5 units per second.
        Assert.InRange(Travel("0.2"), 0.05f, 0.15f);
        host.Run("wait 1");
        Assert.Equal(5, Travel("1"), 1);
        // After five seconds of reverse the truck settles at about 3 units per second backwards, a
        // lower limit than forward.
        host.Run("hold 1 Throttle -1", "wait 5");
        Assert.Equal(-3, Travel("1"), 1);
    }

    [Fact]
    public void ApparatusMovesTheArmAtItsRateWithinItsLimitsWithItsSound()
    {
        var host = Play.Level(1, 1);
        Play.Board(host, "Dump Truck");
        var truck = Play.Find("Dump Truck").transform;
        var arm = truck.FindRecursive("PITCH01");
        var sound = truck.FindRecursive("SFX(Clone)").GetComponent<AudioSource>();
        host.Run("hold 1 Apparatus 0 1", "wait 1");
        // After one second PITCH01 reads about 330 degrees, that is -30, so the arm turns about 30
        // degrees per second. After 2.5 s it would reach -75, but it stops at 310, which is -50,
        // and the sound stops.
        Assert.InRange(arm.localEulerAngles.x, 329, 331);
        Assert.Equal("Arm Raise", sound.clip.name);
        host.Run("wait 1.5");
        Assert.Equal(310, arm.localEulerAngles.x, 2);
        Assert.False(sound.isPlaying);
        host.Run("hold 1 Apparatus 0 -1", "wait 0.5");
        Assert.Equal("Arm Lower", sound.clip.name);
        host.Run("wait 2");
        // Wrapping the angle into -180 to 180 shows that lowering stops at 0 rather than going
        // past it.
        Assert.Equal(0, (arm.localEulerAngles.x + 180) % 360 - 180, 2);
        Assert.False(sound.isPlaying);
    }

    [Fact]
    public void TheTruckLoadsAtTheStockAndTippingDropsOnePileOnlyWhenLoaded()
    {
        var host = Play.Level(1, 1);
        Play.Board(host, "Dump Truck");
        host.Run("hold 1 Apparatus 0 1", "wait 2", "hold 1 Apparatus 0 -1", "wait 2");
        // Tipping before loading drops nothing.
        Assert.Equal(0, Play.Count("Gravel Pile(Clone)"));
        // Driving forward 0.6 s reaches the stock, which loads the truck and shows the indicator.
        // Tipping then drops one pile at Drop Point and hides the indicator.
        host.Run("hold 1 Throttle 1", "wait 0.6", "hold 1 Throttle 0", "wait 1");
        Assert.True(Play.Find("Dump Truck").GetComponent<GravelDumper>().HasGravel);
        Assert.NotNull(Play.Find("Load Indicator"));
        host.Run("hold 1 Apparatus 0 1", "wait 2");
        Assert.Equal(1, Play.Count("Gravel Pile(Clone)"));
        Assert.Equal(Play.Find("Drop Point").transform.position, Play.Find("Gravel Pile(Clone)").transform.position);
        Assert.Null(Play.Find("Load Indicator"));
    }

    [Fact]
    public void EachLevelStartsWithARockfallAndAPotholeOnTwoHazardTiles()
    {
        Play.Level(1);
        var rockfall = Play.Find("Rockfall(Clone)").transform.position;
        var pothole = Play.Find("Pothole(Clone)").transform.position;
        var meshes = Object.FindObjectsOfType<ModelSwapper>().Where(t => t.name == "Hazard Tile")
            .ToDictionary(t => t.transform.position, t => t.GetComponent<MeshFilter>().sharedMesh.name);
        Assert.Equal("Damaged Road", meshes[pothole]);
        Assert.Equal("Road", meshes[rockfall]);
    }

    // Seed 1 puts the pothole on the works column's tile, where the truck drops its pile; seed 2 on
    // the other.
    [Theory]
    [InlineData(1, 0, "Road")]
    [InlineData(2, 1, "Damaged Road")]
    public void APileRolledFlatFillsThePotholeOnlyWithinItsRadius(int seed, int potholesLeft, string mesh)
    {
        var host = Play.Level(seed);
        var pothole = Play.Find("Pothole(Clone)").transform.position;
        var tile = Object.FindObjectsOfType<ModelSwapper>().Single(t => t.transform.position == pothole).GetComponent<MeshFilter>();
        var flattened = new List<Vector3>();
        EventManager.Instance.AddListener<GravelPileFlattenedEvent>(e => flattened.Add(e.AtPosition));
        // Board returns the player who now drives the truck. With two players, 3 minus that number
        // is the one driving the roller.
        var truck = Play.Board(host, "Dump Truck");
        var roller = 3 - truck;
        // The truck loads at the stock, then raises its arm to drop the pile.
        host.Run($"hold {truck} Throttle 1", "wait 0.6", $"hold {truck} Throttle 0", "wait 1", $"hold {truck} Apparatus 0 1", "wait 1.5");
        var pile = Play.Find("Gravel Pile(Clone)").transform.position;
        // Rolling over the pile removes it and raises one flattened event at its position. The
        // pothole is filled and its tile restored only when the pile was within its radius.
        host.Run($"hold {roller} Throttle 1", "wait 1", $"hold {roller} Throttle 0", "wait 0.5");
        Assert.Equal(0, Play.Count("Gravel Pile(Clone)"));
        Assert.Equal(new[] { pile }, flattened);
        Assert.Equal(potholesLeft, Play.Count("Pothole(Clone)"));
        Assert.Equal(mesh, tile.sharedMesh.name);
    }

    [Fact]
    public void CameraGlidesToThePlayersMiddleAndWidensAsTheySpread()
    {
        var host = Play.Level(1);
        var camera = Play.Find("Camera").GetComponent<Camera>();
        // The near player is the one with the lower z.
        var near = Play.Pawn(host, 1).transform.position.z < Play.Pawn(host, 2).transform.position.z ? 1 : 2;
        host.Run($"hold {near} Steer 0 1", "wait 0.6", $"hold {near} Steer 0", "wait 6");
        var close = camera.fieldOfView;
        var middle = (Play.Pawn(host, 1).transform.position + Play.Pawn(host, 2).transform.position) * 0.5f;
        // Once settled, the camera sits 20 units above and 12 behind the players' midpoint.
        Assert.True(Vector3.Distance(middle + new Vector3(0, 20, -12), camera.transform.position) < 0.1f);
        host.Run($"hold {near} Steer 0 -1", "wait 1", $"hold {near} Steer 0", "wait 6");
        // Spreading the players widens the field of view from the 55 to 70 range to about 80.
        Assert.InRange(close, 55, 70);
        Assert.Equal(80, camera.fieldOfView, 0);
    }
}
