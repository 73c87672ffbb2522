/*
 * Shows mesh variation i. Pothole uses 1 when it is placed and 0 once it is filled.
 */
using UnityEngine;

public class ModelSwapper : MonoBehaviour
{
    [SerializeField] private MeshFilter _filter;
    [SerializeField] private Mesh[] _variations;

    public void SwapInVariation(int i)
    {
        _filter.sharedMesh = _variations[i];
    }
}
