/*
 * When a car tagged as an autonomous vehicle enters this trigger, it is handed back to the pool
 * and a despawn event is raised so the game state can count it.
 */
using UnityEngine;

public class CarDespawner : MonoBehaviour
{
    private const string _carTag = "AutonomousVehicle";
    [SerializeField] private CarPool _pool;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(_carTag))
        {
            _pool.Return(other.gameObject);
            EventManager.Instance.Raise(new CarDespawnEvent());
        }
    }
}
