// Stand-in for the Unity engine's transforms and physics (no Unity on this machine): a hierarchy of
// local positions, rotations and scales; bodies moved by their velocity; sphere triggers and rays. No
// collision response and no gravity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent => m_Parent;
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public IEnumerator GetEnumerator() => m_Children.ToList().GetEnumerator();

        public Vector3 lossyScale => m_Parent ? Vector3.Scale(m_Parent.lossyScale, localScale) : localScale;

        public Vector3 position
        {
            get => m_Parent ? m_Parent.position + m_Parent.rotation * Vector3.Scale(m_Parent.lossyScale, localPosition) : localPosition;
            set
            {
                if (!m_Parent)
                {
                    localPosition = value;
                    return;
                }
                var local = Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position);
                var scale = m_Parent.lossyScale;
                localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
            }
        }

        public Quaternion rotation
        {
            get => m_Parent ? m_Parent.rotation * localRotation : localRotation;
            set => localRotation = m_Parent ? Quaternion.Inverse(m_Parent.rotation) * value : value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>
        /// Read back with each angle in 0 to 360.
        /// </summary>
        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public void Rotate(Vector3 axis, float angle) => localRotation *= Quaternion.AngleAxis(angle, axis);

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var (oldPosition, oldRotation) = (position, rotation);
            m_Parent?.m_Children.Remove(this);
            m_Parent = newParent;
            newParent?.m_Children.Add(this);
            // With worldPositionStays, Unity also changes localScale so the world scale stays the
            // same. This stub restores only position and rotation, so localScale is kept and the
            // world scale follows the new parent's scale.
            if (worldPositionStays)
            {
                position = oldPosition;
                rotation = oldRotation;
            }
        }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezeRotationX = 16,
        FreezeRotationZ = 64,
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public RigidbodyConstraints constraints;
        public float angularDrag = 0.05f;

        public Quaternion rotation => transform.rotation;

        /// <summary>
        /// The transform moves at once here; Unity applies MovePosition and MoveRotation to the
        /// body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
    }

    public class Collider : Component
    {
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    /// <summary>
    /// Centred on its transform; the radius is in world units.
    /// </summary>
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;

        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public static class Physics
    {
        private static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// The colliders the ray enters within the distance; one it starts inside is not hit.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            var dir = direction.normalized;
            foreach (var sphere in Object.FindObjectsOfType<SphereCollider>())
            {
                var toCentre = sphere.transform.position - origin;
                float along = Vector3.Dot(toCentre, dir), r2 = sphere.radius * sphere.radius;
                float miss = toCentre.sqrMagnitude - along * along;
                if (toCentre.sqrMagnitude <= r2 || miss > r2)
                    continue;
                float entry = along - MathF.Sqrt(r2 - miss);
                if (entry >= 0 && entry <= maxDistance)
                    hits.Add(new RaycastHit { collider = sphere, distance = entry });
            }
            return hits.ToArray();
        }

        /// <summary>
        /// Moves each body by its velocity, then sends OnTriggerEnter on the first step that a trigger
        /// overlaps a collider with a body, and OnTriggerStay on each step after, to both objects.
        /// </summary>
        internal static void Step()
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
                body.transform.position += body.velocity * Time.fixedDeltaTime;

            var spheres = Object.FindObjectsOfType<SphereCollider>();
            var hasBody = spheres.Select(sphere => (bool)sphere.attachedRigidbody).ToArray();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < spheres.Length; ++i)
            {
                for (int j = i + 1; j < spheres.Length; ++j)
                {
                    var (a, b) = (spheres[i], spheres[j]);
                    if (!(a.isTrigger || b.isTrigger) || !(hasBody[i] || hasBody[j])
                        || Vector3.Distance(a.transform.position, b.transform.position) >= a.radius + b.radius)
                        continue;
                    var message = s_Touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                    touching.Add((a, b));
                    foreach (var (self, other) in new[] { (a, b), (b, a) })
                    {
                        foreach (var script in self.gameObject.m_Components.OfType<MonoBehaviour>().ToArray())
                            Engine.Send(script, message, other);
                    }
                }
            }
            // Unity sends OnTriggerExit when a touching pair separates; this stub never does. A
            // pair that is missing from this step drops out, so it gets OnTriggerEnter again when
            // it next overlaps.
            s_Touching = touching;
        }
    }
}
