using UnityEngine;

public static class TransformExt
{
    /// <summary>
    /// Searches the whole hierarchy below, depth first; null when no child has the name.
    /// </summary>
    public static Transform FindRecursive(this Transform transform, string name)
    {
        foreach (Transform child in transform)
        {
            var found = child.name == name ? child : child.FindRecursive(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
