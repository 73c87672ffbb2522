/*
 * Makes cars by instantiating a random prefab and giving the new car's CarAI the shared traffic
 * system. Returning a car just destroys it, so no car object is ever reused.
 */
using TrafficSimulation;
using UnityEngine;

public class CarPool : MonoBehaviour
{
    [SerializeField] private GameObject[] _prefabs;
    
    [SerializeField] private TrafficSystem _trafficSystem;

    internal void Return(GameObject gameObject)
    {
        Destroy(gameObject);
    }

    internal GameObject Get(Vector3 pos, Quaternion rot, Transform parent)
    {
        var prefab = _prefabs.GetRandomElement();

        var result = Instantiate(prefab, pos, rot, parent);
        
        //Assign traffic system
        result.GetComponent<CarAI>().trafficSystem = _trafficSystem;
        return result;
    }
}
