/*
 * Swaps the renderer's current material with the stored variation on each call, so two calls bring
 * back the original.
 */
using UnityEngine;

public class MaterialSwapper : MonoBehaviour
{
    [SerializeField] private MeshRenderer _rend;

    [SerializeField] private Material _variation;

    public void SwapInVariation()
    {
        if (!_rend)
        {
            _rend = GetComponentInChildren<MeshRenderer>();
        }

        var first = _rend.material;

        _rend.material = _variation;
        _variation = first;
    }
}
