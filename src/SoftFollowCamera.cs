/*
 * Keeps one camera framing all pawns held by active player controllers. Each physics tick it
 * computes the centre of those pawns and half the width of their spread on the ground plane. It
 * then smooth-damps its position toward that centre plus a fixed offset. It also eases its field
 * of view between the minimum and maximum according to the spread. m_Velocity carries SmoothDamp's
 * state from one tick to the next.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class SoftFollowCamera : MonoBehaviour
{
    [SerializeField] Vector3 m_CameraOffset = new Vector3(0, -10, 0);
    [SerializeField] float m_CameraSmoothingTime = 0.5f;
    [SerializeField] float m_MinFOV = 40f;
    [SerializeField] float m_MaxFOV = 80f;
    [SerializeField] float m_MaxFOVDistance = 5f;

    Vector3 m_Velocity;
    Camera m_Camera;

    private System.Tuple<Vector3, float> GetCentrePointAndDistance()
    {
        // With no controllers, the current camera position minus the offset is returned, so the
        // camera holds still, and half the max distance is used, giving a mid-range FOV.
        if (PlayerController.ActivePlayerControllers.Count == 0)
            return new System.Tuple<Vector3, float>(transform.position - m_CameraOffset, m_MaxFOVDistance * 0.5f);

        // The bounds start with zero size at the origin; the first possessed pawn moves the centre
        // onto itself, and later pawns grow the box with Encapsulate.
        var bounds = new Bounds(Vector3.zero, Vector3.zero);
        foreach (var controller in PlayerController.ActivePlayerControllers)
        {
            if (controller.PossessedPawn)
            {
                var carPos = controller.PossessedPawn.transform.position;
                if (bounds.center == Vector3.zero)
                {
                    bounds.center = controller.PossessedPawn.transform.position;
                }
                else
                {
                    bounds.Encapsulate(carPos);
                }
            }
        }

        // Extents are half sizes, and only x and z count, so height is ignored. For pawns at x=0
        // and x=8 the result is 4. A lone pawn gives zero extents and falls back to half the max
        // distance.
        return new System.Tuple<Vector3, float>(bounds.center, bounds.extents != Vector3.zero ? Mathf.Max(bounds.extents.x, bounds.extents.z) : m_MaxFOVDistance * 0.5f);
    }

    private void MoveToCentre(Vector3 centre)
    {
        var newTarget = centre + m_CameraOffset;
        // m_Velocity is passed by ref so SmoothDamp can keep easing across calls instead of
        // jumping.
        transform.position = Vector3.SmoothDamp(transform.position, newTarget, ref m_Velocity, m_CameraSmoothingTime);
    }

    private void ZoomToPlayers(float distance)
    {
        // Lerp clamps its factor to 0..1. With the defaults, distance 4 gives 4/5 = 0.8 and 40 +
        // 0.8 * 40 = 72 degrees; any distance of 5 or more gives 80.
        var newFov = Mathf.Lerp(m_MinFOV, m_MaxFOV, distance / m_MaxFOVDistance);
        // Moves only a deltaTime fraction of the way each tick, so the FOV eases in gradually;
        // inside FixedUpdate, deltaTime reports the fixed step.
        m_Camera.fieldOfView = Mathf.Lerp(m_Camera.fieldOfView, newFov, Time.deltaTime);
    }

    private void Awake()
    {
        m_Camera = GetComponent<Camera>();
    }

    private void FixedUpdate()
    {
        var centrePointAndDistance = GetCentrePointAndDistance();

        MoveToCentre(centrePointAndDistance.Item1);
        ZoomToPlayers(centrePointAndDistance.Item2);
    }
}
