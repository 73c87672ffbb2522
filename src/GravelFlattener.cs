/*
 * When a gravel pile hazard enters this trigger, raises an event with the pile so nearby potholes
 * can fill, and then destroys the pile.
 */
using TrafficSimulation;
using UnityEngine;

public class GravelFlattener : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Hazard") && other.GetComponent<GravelPile>() != null)
        {
            EventManager.Instance.Raise(new GravelPileFlattenedEvent(other.gameObject));
            Destroy(other.gameObject);
        }

    }
}
