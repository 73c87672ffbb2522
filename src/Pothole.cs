/*
 * Marks a tile as damaged by switching its model, then listens for a gravel pile flattened within
 * its trigger radius. When one is, it switches the tile back and destroys itself. SetUpWithTile
 * must run before Fill. The listener is kept in a field so the same delegate can be removed.
 */
using UnityEngine;


public class Pothole : MonoBehaviour
{
    private GameObject _tileGameObject;

    [SerializeField] private SphereCollider _triggerZone;

    private EventManager.EventDelegate<GravelPileFlattenedEvent> _del;
    
    void Start()
    {

        _del = (e) =>
        {
            // The listener can outlive a destroyed pothole, and Unity's null check makes it ignore
            // events after destruction.
            if (this == null)
            {
                return;
            }
            if (Vector3.Distance(e.AtPosition, transform.position) < _triggerZone.radius)
            {
                Fill();
                EventManager.Instance.RemoveListener(_del);
            }
        };
        EventManager.Instance.AddListener(_del);

    }

    private void Fill()
    {
        _tileGameObject.GetComponent<ModelSwapper>().SwapInVariation(0);
        Destroy(gameObject);
    }

    /// <summary>
    /// Sets this pothole up on the given tile.
    /// </summary>
    /// <param name="tgo">The tile to overwrite</param>
    internal void SetUpWithTile(GameObject tgo)
    {
        _tileGameObject = tgo;
        tgo.GetComponent<ModelSwapper>().SwapInVariation(1);
    }
}
