/*
 * Tests two game classes through their public calls: MaterialSwapper, whose private variation
 * field is set by reflection before SwapInVariation toggles the renderer's shared material, and
 * UpdateTimer, whose Tick moves time toward an expiry that calls back once until a reset.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class CallTests
{
    [Fact]
    public void SwapInVariationSwapsTheMaterialAndBackOnASecondCall()
    {
        var sign = new GameObject("Sign");
        var renderer = sign.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material { name = "Plain" };
        var swapper = sign.AddComponent<MaterialSwapper>();
        // If the field is renamed, GetField returns null and this line throws before any swap is
        // tested.
        typeof(MaterialSwapper).GetField("_variation", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(swapper, new Material { name = "Striped" });
        swapper.SwapInVariation();
        Assert.Equal("Striped", renderer.sharedMaterial.name);
        swapper.SwapInVariation();
        Assert.Equal("Plain", renderer.sharedMaterial.name);
    }

    [Fact]
    public void TimerCallsBackOncePerExpiryUntilReset()
    {
        var calls = 0;
        var timer = new UpdateTimer(1f, () => ++calls);
        timer.Tick(0.5f);
        Assert.False(timer.ResetIfExpired());
        timer.Tick(0.5f);
        timer.Tick(0.5f);
        Assert.Equal(1, calls);
        Assert.True(timer.ResetIfExpired());
        Assert.Equal(0f, timer.Time);
        timer.Tick(1f);
        Assert.Equal(2, calls);
    }

    [Fact]
    public void TimerRunsAtItsScaleAndReportsItsState()
    {
        var timer = new UpdateTimer(2f);
        timer.SetTimeScale(0.5f);
        timer.Tick(2f);
        // At scale 0.5, Tick(2) adds 1 second of the 2-second duration, so the result is 1 / 2 =
        // 0.5.
        Assert.Equal(0.5f, timer.NormalisedTime());
        timer.AlmostExpire();
        Assert.False(timer.IsExpired());
        timer.Tick(0.001f);
        Assert.True(timer.IsExpired());
        Assert.Equal(1f, timer.NormalisedTime());
        timer.Reset();
        timer.Tick(-1f);
        Assert.True(timer.IsNegative());
        timer.Expire();
        Assert.True(timer.ResetIfExpired());
    }
}
