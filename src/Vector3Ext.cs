using UnityEngine;

public static class Vector3Ext
{
    /// <summary>
    /// Drops Y to give a ground-plane vector: (1, 2, 3) becomes (1, 3).
    /// </summary>
    public static Vector2 XZ(this Vector3 vec) => new(vec.x, vec.z);
    
    /// <summary>
    /// Keeps three components but zeroes height: (1, 2, 3) becomes (1, 0, 3).
    /// </summary>
    public static Vector3 ExcludeY(this Vector3 vec) => new(vec.x, 0.0f, vec.z);

    /// <summary>
    /// Lays a ground-plane vector back on the ground: (1, 3) becomes (1, 0, 3).
    /// </summary>
    public static Vector3 XZProj(this Vector2 vec) => new(vec.x, 0.0f, vec.y);
}
