/*
 * Keeps a list of prefabs as an asset and shuffles it when enabled, if shuffling is ticked.
 * Prefabs are handed out at random or by an index that wraps past the end of the list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Pawn Collection", menuName = "GGJ/Pawn Collection")]
public class PrefabCollection : ScriptableObject
{
    [SerializeField] private bool                               m_RandomShuffle;
    [SerializeField] private List<GameObject>                   m_Prefabs = new List<GameObject>();

    /// <summary>
    /// With four prefabs, index 6 returns prefab 2.
    /// </summary>
    public GameObject PrefabAtIndexWrapped(int index) => m_Prefabs[index % m_Prefabs.Count];
    public GameObject RandomSelect => m_Prefabs[Random.Range(0, m_Prefabs.Count)];
    
    private void OnEnable()
    {
        if (m_RandomShuffle)
        {
            m_Prefabs.ShuffleFisherYates();
        }
    }
}
