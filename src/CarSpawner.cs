/*
 * Asks the pool for a car at this object's position every interval seconds. If a car inside this
 * trigger has waited longer than that interval, it raises the waiting-in-spawn-area event.
 */
using TrafficSimulation;
using UnityEngine;

public class CarSpawner : MonoBehaviour
{
    [SerializeField] private float _interval = 5f;
    private UpdateTimer _timer;

    [SerializeField] private CarPool _pool;
    [SerializeField] private Transform _carParent;
    
    private void Start()
    {
        _timer = new UpdateTimer(_interval);
    }

    void Update()
    {
        // The length is set again every frame, so a change to the interval in the Inspector takes
        // effect during play.
        _timer.SetLength(_interval);
        _timer.Tick(Time.deltaTime);
        if (_timer.ResetIfExpired())
        {
            _pool.Get(transform.position, transform.rotation, _carParent);
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("AutonomousVehicle"))
        {
            //Get the CarAI component if it's on this object, if it isn't either than it should be on the parent :/
            var carAI = other.GetComponent<CarAI>();
            if (carAI == null)
                carAI = other.GetComponentInParent<CarAI>();
            // With the default 5 seconds, a car that has waited 6 raises the event on every
            // physics step it stays inside.
            if (carAI != null && carAI.WaitTime > _interval)
            {
                EventManager.Instance.Raise(new CarWaitingInSpawnAreaEvent());
            }
        }
    }
}
