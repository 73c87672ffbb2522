using UnityEngine;

public static class ArrayExt
{
    /// <summary>
    /// An empty array throws.
    /// </summary>
    public static T GetRandomElement<T>(this T[] array) => array[Random.Range(0, array.Length)];
}
