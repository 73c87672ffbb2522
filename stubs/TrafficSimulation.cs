// Small replacement for the traffic-simulation package that the game uses (no registry serves it):
// cars drive ahead at their top speed and wait behind whatever stands in their lane, and intersections
// switch their red light group every few seconds.
using UnityEngine;

namespace TrafficSimulation
{
    public class TrafficSystem : MonoBehaviour { }

    public class VehiclePhysics : MonoBehaviour
    {
        public float Topspeed = 10;
    }

    public class Intersection : MonoBehaviour
    {
        public int curLightRed = 1;
        public float switchSeconds = 8;
        private float m_SinceSwitch;

        private void Update()
        {
            m_SinceSwitch += Time.deltaTime;
            if (m_SinceSwitch >= switchSeconds)
            {
                m_SinceSwitch = 0;
                curLightRed = curLightRed == 1 ? 2 : 1;
            }
        }
    }

    public class CarAI : MonoBehaviour
    {
        public TrafficSystem trafficSystem;
        public float stopDistance = 2;
        public float laneHalfWidth = 1;

        /// <summary>
        /// How long the car has stood still; 0 while it moves.
        /// </summary>
        public float WaitTime { get; private set; }

        private void FixedUpdate()
        {
            var blocked = IsBlocked();
            WaitTime = blocked ? WaitTime + Time.fixedDeltaTime : 0;
            GetComponent<Rigidbody>().velocity = blocked ? Vector3.zero : transform.forward * GetComponent<VehiclePhysics>().Topspeed;
        }

        // A solid collider in the lane within the stop distance holds the car.
        private bool IsBlocked()
        {
            foreach (var other in FindObjectsOfType<SphereCollider>())
            {
                var offset = other.transform.position - transform.position;
                var along = Vector3.Dot(offset, transform.forward);
                if (!other.isTrigger && other.gameObject != gameObject && along > 0 && along <= stopDistance + other.radius
                    && (offset - transform.forward * along).magnitude < laneHalfWidth + other.radius)
                    return true;
            }
            return false;
        }
    }
}
