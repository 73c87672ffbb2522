/*
 * Checks the road traffic in Level1 with one player. Cars leave the spawner on a timer, drive the
 * lane and are removed and counted at the despawner. The two light groups swap red and green, and
 * each car gets a looping engine sound and its own body tint and size. The tests only advance game
 * time and inspect scene objects and event counts.
 */
using System.Linq;
using TrafficSimulation;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class TrafficTests
{
    [Fact]
    public void ACarLeavesTheSpawnerEachIntervalAndIsRemovedAndCountedAtTheDespawner()
    {
        var host = Play.Level(1, 1);
        var removed = 0;
        EventManager.Instance.AddListener<CarDespawnEvent>(e => ++removed);
        // No car exists at 2.8 s, one exists at 3.1 s and two at 6.1 s, so a car leaves roughly
        // every three seconds.
        host.Run("wait 2.8");
        Assert.Empty(Object.FindObjectsOfType<CarAI>());
        host.Run("wait 0.3");
        var first = Assert.Single(Object.FindObjectsOfType<CarAI>());
        Assert.Contains(first.name, new[] { "Hatchback(Clone)", "Van(Clone)" });
        host.Run("wait 3");
        Assert.Equal(2, Object.FindObjectsOfType<CarAI>().Length);
        // The first car stays on the lane line, with y and z at zero, and has reached x between 10
        // and 12.
        Assert.Equal(new Vector3(first.transform.position.x, 0, 0), first.transform.position);
        Assert.InRange(first.transform.position.x, 10, 12);
        host.Run("wait 1");
        // One second later the car has been destroyed and exactly one despawn event has fired.
        Assert.False(first);
        Assert.Equal(1, removed);
    }

    [Fact]
    public void EachLightIsRedWhileItsGroupIsTheIntersectionsRedGroup()
    {
        var host = Play.Level(1, 1);
        // Lights are ordered by group id and read from each status object's first child. The lower
        // group starts red and the higher starts green, and they have swapped by 8 s.
        Color[] Lights() => Object.FindObjectsOfType<RedLightStatus>().OrderBy(l => l.lightGroupId)
            .Select(l => l.transform.GetChild(0).GetComponent<Light>().color).ToArray();
        Assert.Equal(new[] { new Color(1, 0, 0), new Color(0, 1, 0) }, Lights());
        host.Run("wait 8");
        Assert.Equal(new[] { new Color(0, 1, 0), new Color(1, 0, 0) }, Lights());
    }

    [Fact]
    public void EachCarPlaysOneEngineLoopPitchedByItsSpeed()
    {
        var host = Play.Level(1, 1);
        host.Run("wait 3.5");
        var sound = Object.FindObjectOfType<CarAI>().GetComponent<AudioSource>();
        Assert.True(sound.isPlaying && sound.loop);
        Assert.StartsWith("Car Engine", sound.clip.name);
        Assert.Equal(2, sound.pitch, 3);
    }

    [Fact]
    public void EachCarBodyGetsItsOwnTintAndSize()
    {
        var host = Play.Level(1, 1);
        host.Run("wait 6.1");
        var bodies = Object.FindObjectsOfType<RandomColourAndScale>().Select(b => b.GetComponent<Renderer>()).ToArray();
        Assert.Equal(2, bodies.Length);
        // Each body has its own material instance, so changing one car's tint does not change the
        // other's.
        Assert.NotSame(bodies[0].sharedMaterial, bodies[1].sharedMaterial);
        Assert.NotEqual(bodies[0].sharedMaterial.GetColor("_TintColour"), bodies[1].sharedMaterial.GetColor("_TintColour"));
        Assert.NotEqual(bodies[0].transform.localScale, bodies[1].transform.localScale);
        Assert.All(bodies, body => Assert.InRange(body.transform.localScale.x, 0.7f, 1.2f));
    }
}
