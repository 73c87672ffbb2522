/*
 * On wake, gives the target renderer a random HSV tint and scales this object by a random factor.
 */
using UnityEngine;

public class RandomColourAndScale : MonoBehaviour
{
    [SerializeField] Renderer m_TargetMesh;
    [SerializeField] float m_MinScale = 0.7f;
    [SerializeField] float m_MaxScale = 1.2f;

    void Awake()
    {
        // Both the tint and the scale are skipped when no renderer is assigned.
        if (m_TargetMesh)
        {
            // Reading .material gives this renderer its own material instance, so the tint does
            // not spread to other objects sharing the material.
            m_TargetMesh.material.SetColor("_TintColour", Random.ColorHSV());
            transform.localScale *= Random.Range(m_MinScale, m_MaxScale);
        }
    }
}
