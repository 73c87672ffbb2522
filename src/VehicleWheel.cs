/*
 * Holds data for one wheel: spinning centre, steering pivot, radius and steer flag.
 */
using UnityEngine;

internal class VehicleWheel
{
    public Transform Centre { get; set; }
    public Transform Position { get; set; }
    public float Radius { get; set; }
    public bool Turns { get; set; }
}
