/*
 * Carries one pawn's inputs and turns use and horn requests into events. Callers write the yokes
 * and throttle, while pawn behaviours read them and subscribe to the events.
 */
using System;
using UnityEngine;

public class PawnControl : MonoBehaviour
{
    public Vector2 SteeringYoke { get; set; }
    public Vector2 ApparatusYoke { get; set; }
    public float Throttle { get; set; }

    public int OwningPlayerIndex { get; set; }

    public void RequestUse(PlayerController controller)
    {
        // The null-conditional call skips raising the event when nothing is subscribed.
        OnUseRequested?.Invoke(this, controller);
    }

    public void RequestHorn()
    {
        OnHornRequested?.Invoke(this, new EventArgs());
    }
    
    public event EventHandler<PlayerController> OnUseRequested;
    public event EventHandler OnHornRequested;
}
