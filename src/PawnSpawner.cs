/*
 * Spawns a pawn prefab at this object's position and rotation and hands it to a player controller.
 * The prefab is either random or picked by the player's index. An editor gizmo marks the spawn
 * point.
 */
using UnityEngine;

public class PawnSpawner : MonoBehaviour
{
    [SerializeField] PrefabCollection m_PawnPrefabs;
    [SerializeField] bool m_Random;

    public void SpawnAndPossess(PlayerController controller)
    {
        // PlayerIndex feeds the wrapped lookup, so the index wraps round the collection, letting
        // more players than prefabs still get one each.
        var gameObject = GameObject.Instantiate(
            m_Random ? m_PawnPrefabs.RandomSelect : m_PawnPrefabs.PrefabAtIndexWrapped(controller.PlayerIndex),
            transform.position, transform.rotation);

        var pawnControl = gameObject.GetComponent<PawnControl>();
        // The prefab is assumed to carry a PawnControl; GetComponent returns null otherwise.
        controller.Possess(pawnControl);
    }

    void Awake()
    {

    }

    /// <summary>
    /// Draws a red sphere of radius 1 with a green cross 4 units wide in the Scene view, marking
    /// where pawns appear.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(transform.position, 1f);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position - Vector3.right * 2f, transform.position + Vector3.right * 2f);
        Gizmos.DrawLine(transform.position - Vector3.up * 2f, transform.position + Vector3.up * 2f);
    }
}
