using System;
using UnityEngine;

/// <summary>
/// Manual timer advanced by Tick; an optional callback fires once per expiry until Reset.
/// </summary>
public class UpdateTimer
{
    private readonly Action _onExpireCb;
    private bool _onExpireCbHasBeenCalled = false;
    private float timeScale = 1;

    public UpdateTimer(float length)
    {
        Length = length;
    }

    public UpdateTimer(float length, Action onExpireCb)
    {
        Length = length;
        _onExpireCb = onExpireCb;
    }

    public float Time { get; private set; }
    public float Length { get; private set; }

    public void SetLength(float l)
    {
        Length = l;
    }

    public void Tick(float dt)
    {
        // Negative dt or scale can push Time below zero; IsNegative reports that.
        Time += dt * timeScale;
        if (_onExpireCb != null && IsExpired() && !_onExpireCbHasBeenCalled)
        {
            _onExpireCb();
            _onExpireCbHasBeenCalled = true;
        }
    }

    public bool IsExpired()
    {
        return Length <= Time;
    }

    public void Reset()
    {
        Time = 0;
        _onExpireCbHasBeenCalled = false;
    }

    public float NormalisedTime()
    {
        // Clamps Time to at most Length, so the result stays in 0 to 1 for non-negative Time.
        return Mathf.Clamp(Length, 0f, Time) / Length;
    }

    public bool ResetIfExpired()
    {
        if (IsExpired())
        {
            Reset();
            return true;
        }

        return false;
    }

    public void SetTimeScale(float f)
    {
        timeScale = f;
    }

    public void Expire()
    {
        Time = Length;
    }

    public void AlmostExpire()
    {
        // Leaves the timer just short of expiry, so the next Tick call with any real step expires it.
        Time = Length - 0.0001f;
    }

    public bool IsNegative()
    {
        return Time < 0;
    }

    public void LogProgress()
    {
        Debug.Log($"{Time}/{Length} x{timeScale}");
    }
}
