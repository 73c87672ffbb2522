using UnityEngine;

/// <summary>
/// Spawns a random prefab as a child on load, then removes only this component; the spawned child
/// stays.
/// </summary>
public class CharacterSelectionSpawn : MonoBehaviour
{
    [SerializeField] private PrefabCollection m_PlayerPrefabs;

    private void Awake()
    {
        Instantiate(m_PlayerPrefabs.RandomSelect, transform);
        
        //We don't need this anymore since we spawned our player character.
        Destroy(this);
    }
}
