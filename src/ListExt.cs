using System.Collections.Generic;
using UnityEngine;

public static class ListExt
{
    /// <summary>
    /// Shuffles in place, each order equally likely.
    /// </summary>
    public static void ShuffleFisherYates<T>(this List<T> list)
    {
        for (var i = list.Count - 1; i > 0; --i)
        {
            var j = Random.Range(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }

    /// <summary>
    /// Removes and returns the item at index by moving the last item into its place, so the order is
    /// not kept.
    /// </summary>
    public static T UnorderedRemove<T>(this List<T> list, int index)
    {
        var item = list[index];
        list[index] = list[list.Count - 1];
        list.RemoveAt(list.Count - 1);
        return item;
    }
}
