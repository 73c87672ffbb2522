/*
 * Walks a character across the ground from its steering input and lets it climb into vehicles.
 * Each physics tick the walking speed ramps toward a cap set by stick size. The body moves along
 * its current facing and then turns to face the stick. A use request casts forward, and on a
 * successful entry the requesting controller takes over the vehicle. OnEnable rebinds everything
 * whenever the walker is reactivated after driving.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(PawnControl))]
public class WalkingPawn : MonoBehaviour
{
    [SerializeField] float m_Acceleration = 2f;
    [SerializeField] float m_MaxVelocity = 10f;
    [SerializeField] float m_Drag = 10f;
    [SerializeField] float m_UseDistance = 1.5f;

    float m_WalkingSpeed;

    Rigidbody m_RigidBody;
    PawnControl m_PawnControl;
    Animator m_Animator;

    private void TurnToVelocity()
    {
        if (!Mathf.Approximately(0, m_WalkingSpeed))
        {
            // The walker turns toward the stick direction, not its actual velocity.
            m_RigidBody.MoveRotation(Quaternion.LookRotation(m_PawnControl.SteeringYoke.XZProj().normalized));
        }
    }

    private void ApplyWalking()
    {
        float targetSpeed = m_PawnControl.SteeringYoke.magnitude;

        if (!Mathf.Approximately(0, targetSpeed))
        {
            // Steps are per tick and not scaled by time. With the defaults and a half-pushed
            // stick, the cap is 5, so speed goes 0, 2, 4, 5.
            m_WalkingSpeed = Mathf.Min(m_WalkingSpeed + m_Acceleration, m_MaxVelocity * targetSpeed);
        }
        else
        {
            // When the stick is released, a drag of 10 brings the default top speed of 10 to rest
            // in one tick.
            m_WalkingSpeed = Mathf.Max(0, m_WalkingSpeed - m_Drag);
        }

        if (!Mathf.Approximately(0, m_WalkingSpeed))
        {
            // Movement follows the facing left by the previous tick's turn, because TurnToVelocity
            // runs after this method.
            Vector2 target = transform.forward.XZ().normalized * (m_WalkingSpeed);
            m_RigidBody.MovePosition(transform.position + target.XZProj() * Time.fixedDeltaTime);
        }
    }

    private void OnUseRequested(object sender, PlayerController controller)
    {
        // RaycastAll does not order its hits by distance, so with several vehicles in reach,
        // whichever accepts first wins.
        var hits = Physics.RaycastAll(transform.position, transform.forward, m_UseDistance);
        foreach(var hit in hits)
        {
            // Looking up through the hit's rigidbody lets colliders on the vehicle's children
            // count; hits without a rigidbody yield null.
            var driveablePawn = hit.rigidbody?.GetComponent<VehiclePawn>();
            if (driveablePawn != null)
            {
                if (driveablePawn.DriverEnter(m_PawnControl))
                {
                    controller.Possess(driveablePawn.GetComponent<PawnControl>());
                    return;
                }
            }
        }
    }

    void UpdateAnimationParams()
    {
        // Sends speed as a fraction of the maximum, 0 to 1.
        m_Animator?.SetFloat("WalkSpeed", m_WalkingSpeed / m_MaxVelocity);
    }

    private void Update()
    {
        // Draws the use reach in the Scene view.
        Debug.DrawLine(transform.position, transform.position + transform.forward * m_UseDistance, Color.magenta);
    }

    private void FixedUpdate()
    {
        ApplyWalking();

        TurnToVelocity();

        UpdateAnimationParams();
    }

    /// <summary>
    /// Runs again each time the pawn is reactivated after leaving a vehicle, so the handler is
    /// removed before it is added.
    /// </summary>
    void OnEnable()
    {
        m_PawnControl = GetComponent<PawnControl>();
        m_PawnControl.OnUseRequested -= OnUseRequested;
        m_PawnControl.OnUseRequested += OnUseRequested;

        m_RigidBody = GetComponent<Rigidbody>();
        // Freezing X and Z and using infinite angular drag leaves yaw as the only rotation, set
        // through MoveRotation.
        m_RigidBody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        m_RigidBody.angularDrag = float.PositiveInfinity;

        m_Animator = GetComponentInChildren<Animator>();
    }

    void OnDestroy()
    {
        // Unsubscribes so the PawnControl's event no longer points at this destroyed component.
        m_PawnControl.OnUseRequested -= OnUseRequested;
    }
}
