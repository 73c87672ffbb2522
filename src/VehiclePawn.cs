/*
 * Drives a rigidbody vehicle from its PawnControl's inputs. Each physics tick it steps the turn
 * speed and forward speed toward targets set by steer and throttle. It then moves and rotates the
 * body directly, and updates the engine audio, the wheel visuals and an apparatus pitch bone. A
 * walking pawn gets in through DriverEnter, which hides it and stores it as the driver. A use
 * request from the controller possessing the vehicle puts the driver back beside it and returns
 * control to it. Wheels and the pitch bone are found once in Awake by child name.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(PawnControl))]
public class VehiclePawn : MonoBehaviour
{
    [SerializeField] VehiclePhysics m_PhysicsSettings;
    [SerializeField] VehicleAudio m_AudioSettings;
    /// <summary>
    /// A world-space offset added to the vehicle's position, so it does not turn with the vehicle.
    /// </summary>
    [SerializeField] Vector3 m_ExitLocation = new Vector3(0, 5, 0);

    [SerializeField] AudioSource m_EngineAudioSource;
    [SerializeField] AudioSource m_SFXAudioSource;

    /// <summary>
    /// The axis about which steering wheels are angled in their local space.
    /// </summary>
    [SerializeField] Vector3 m_WheelUp = Vector3.up;

    private float Steer => m_PawnControl.SteeringYoke.x;
    private float Throttle => m_PawnControl.Throttle;

    private Rigidbody m_RigidBody;
    private PawnControl m_PawnControl;

    /// <summary>
    /// The hidden walker's control while someone is inside; null means the seat is free, which is
    /// the only state in which DriverEnter succeeds.
    /// </summary>
    private PawnControl m_Driver;
    private Animator m_Animator;
    private Transform m_ApparatusPitchBone;

    /// <summary>
    /// A clone of the SFX source made in Awake, so apparatus loops never cut off horn, enter or
    /// exit sounds.
    /// </summary>
    private AudioSource m_ApparatusAudioSource;

    private List<VehicleWheel> m_Wheels = new List<VehicleWheel>();

    /// <summary>
    /// Signed forward speed in units per second, applied along transform.forward in Move.
    /// </summary>
    private float m_Speed = 0;
    /// <summary>
    /// Turn rate in degrees per second at the speed ratio of 1 used in Move.
    /// </summary>
    private float m_TurnSpeed = 0;

    /// <summary>
    /// Returns false when occupied; the walker only hands control to the vehicle when this returns
    /// true.
    /// </summary>
    public bool DriverEnter(PawnControl pawnControl)
    {
        if (m_Driver != null)
            return false;

        // Deactivating the walker removes it from the scene and physics; its OnEnable rebinds its
        // use handler when it comes back.
        pawnControl.gameObject.SetActive(false);

        m_Driver = pawnControl;

        StartVehicle();

        return true;
    }

    private void DriverExit()
    {
        if (m_Driver == null)
            return;

        // The walker is positioned before it is reactivated, so it reappears at the exit spot
        // instead of where it got in.
        m_Driver.transform.position = transform.position + m_ExitLocation;
        m_Driver.gameObject.SetActive(true);

        m_Driver = null;

        StopVehicle();
    }

    private void StartVehicle()
    {
        PlayEnterSound();
        m_Animator?.SetBool("Running", true);
    }

    private void StopVehicle()
    {
        PlayExitSound();
        m_Animator?.SetBool("Running", false);
    }

    /// <summary>
    /// Acts only when someone is inside and the requester currently controls this vehicle. The
    /// driver is copied first because DriverExit clears m_Driver.
    /// </summary>
    private void OnUseRequested(object sender, PlayerController controller)
    {
        if (m_Driver && controller.PossessedPawn == m_PawnControl)
        {
            var driver = m_Driver;

            DriverExit();

            controller.Possess(driver);
        }
    }

    private void OnHornRequested(object sender, System.EventArgs e)
    {
        PlayHornSound();
    }

    /// <summary>
    /// Target turn speed is Steer times MaxAngularVelocity. The step is |Steer| times
    /// TurnAcceleration, plus TurnBreaking whenever the sign changes or the rate must drop. A zero
    /// Steer counts as "not positive". Example: turning at 30 with Steer 0 and TurnBreaking 4 gives
    /// a step of 4, so the rate drops to 26. The step is applied per tick without scaling by the
    /// time step.
    /// </summary>
    private void ApplySteering()
    {
        var targetDirection = Steer > 0;
        var currentDirection = m_TurnSpeed > 0;

        var newTurnSpeed = Steer * m_PhysicsSettings.MaxAngularVelocity;

        var newTurnAccel = Mathf.Abs(Steer) * m_PhysicsSettings.TurnAcceleration;

        if (targetDirection != currentDirection || Mathf.Abs(m_TurnSpeed) > Mathf.Abs(newTurnSpeed))
            newTurnAccel += m_PhysicsSettings.TurnBreaking;

        // Min and Max stop the step at the target, so it is never overshot: at 28 with target 30
        // and a step of 5, the rate lands on 30.
        m_TurnSpeed = newTurnSpeed > m_TurnSpeed ?
            Mathf.Min(newTurnSpeed, m_TurnSpeed + newTurnAccel) :
            Mathf.Max(newTurnSpeed, m_TurnSpeed - newTurnAccel);
    }

    /// <summary>
    /// Works like steering, but with separate forward and reverse limits and with the step scaled
    /// by fixedDeltaTime. The target is |Throttle| times MaxVelocity for positive throttle, and
    /// otherwise times MaxReverseVelocity, so the sign of a reverse target comes from that setting.
    /// </summary>
    private void ApplyThrottle()
    {
        var targetDirection = Throttle > 0;
        var currentDirection = m_Speed > 0;

        var absThrottle = Mathf.Abs(Throttle);

        var newSpeed = absThrottle * (targetDirection ? m_PhysicsSettings.MaxVelocity : m_PhysicsSettings.MaxReverseVelocity);

        var newAccel = absThrottle * (targetDirection ? m_PhysicsSettings.EngineAcceleration : m_PhysicsSettings.EngineReverseAcceleration);

        if (targetDirection != currentDirection || Mathf.Abs(m_Speed) > Mathf.Abs(newSpeed))
            newAccel += m_PhysicsSettings.EngineBreaking;

        // For example, with a target of 10, a current speed of 9.9 and a step of 0.5, Min yields
        // exactly 10.
        m_Speed = newSpeed > m_Speed ?
            Mathf.Min(newSpeed, m_Speed + newAccel * Time.fixedDeltaTime) :
            Mathf.Max(newSpeed, m_Speed - newAccel * Time.fixedDeltaTime);
    }

    private void Move()
    {
        // Nothing moves or turns at near-zero speed, so a stopped vehicle cannot spin on the spot.
        if (!Mathf.Approximately(0, m_Speed))
        {
            m_RigidBody.MovePosition(transform.position + transform.forward * (m_Speed * Time.fixedDeltaTime));

            if (!Mathf.Approximately(0, m_TurnSpeed))
            {
                // The turn is scaled by how fast the vehicle goes relative to its limit; at half
                // of MaxVelocity with a turn speed of 60, it rotates 30 degrees per second.
                var speedRatio = m_Speed > 0 ? m_Speed / m_PhysicsSettings.MaxVelocity : -(m_Speed / m_PhysicsSettings.MaxReverseVelocity);
                m_RigidBody.MoveRotation(m_RigidBody.rotation * Quaternion.AngleAxis(speedRatio * m_TurnSpeed * Time.fixedDeltaTime, Vector3.up));
            }
        }
    }

    /// <summary>
    /// The loop starts only when driven and not already playing, so the clip is chosen once per
    /// start and picked by the owner's player index. It stops when the seat is empty. The pitch
    /// still follows the speed curve every tick.
    /// </summary>
    private void UpdateEngineAudio()
    {
        if (m_EngineAudioSource == null || m_AudioSettings == null || m_AudioSettings.EngineLoops == null)
            return;

        var isDriven = m_Driver != null;
        if (isDriven && !m_EngineAudioSource.isPlaying)
        {
            m_EngineAudioSource.loop = true;
            m_EngineAudioSource.clip = m_AudioSettings.EngineLoops.ClipAtIndexWrapped(m_PawnControl.OwningPlayerIndex);
            m_EngineAudioSource.Play();
        }
        else if (!isDriven)
        {
            m_EngineAudioSource.Stop();
        }
        
        var speedRatio = m_Speed > 0 ? m_Speed / m_PhysicsSettings.MaxVelocity : -(m_Speed / m_PhysicsSettings.MaxReverseVelocity);

        m_EngineAudioSource.pitch = m_AudioSettings.EnginePitchShift.Evaluate(speedRatio);
    }

    /// <summary>
    /// Enter, exit and horn share one source, so each new clip cuts off whatever was playing.
    /// </summary>
    private void PlayEnterSound()
    {
        if (m_SFXAudioSource == null || m_AudioSettings == null || m_AudioSettings.Enter == null)
            return;

        m_SFXAudioSource.Stop();
        m_SFXAudioSource.clip = m_AudioSettings.Enter;
        m_SFXAudioSource.Play();
    }

    private void PlayExitSound()
    {
        if (m_SFXAudioSource == null || m_AudioSettings == null || m_AudioSettings.Exit == null)
            return;

        m_SFXAudioSource.Stop();
        m_SFXAudioSource.clip = m_AudioSettings.Exit;
        m_SFXAudioSource.Play();
    }

    private void PlayHornSound()
    {
        if (m_SFXAudioSource == null || m_AudioSettings == null)
            return;

        m_SFXAudioSource.Stop();
        m_SFXAudioSource.clip = m_AudioSettings.Horns.ClipAtIndexWrapped(m_PawnControl.OwningPlayerIndex);
        m_SFXAudioSource.Play();
    }

    /// <summary>
    /// Returns early if this clip is already set, so holding the input keeps the loop going rather
    /// than restarting it every tick.
    /// </summary>
    private void PlayApparatusRaiseSound()
    {
        if (m_ApparatusAudioSource == null || m_AudioSettings == null || m_AudioSettings.ApparatusRaise == null
            || m_ApparatusAudioSource.clip == m_AudioSettings.ApparatusRaise)
            return;

        m_ApparatusAudioSource.Stop();
        m_ApparatusAudioSource.clip = m_AudioSettings.ApparatusRaise;
        m_ApparatusAudioSource.Play();
    }

    private void PlayApparatusLowerSound()
    {
        if (m_ApparatusAudioSource == null || m_AudioSettings == null || m_AudioSettings.ApparatusLower == null
            || m_ApparatusAudioSource.clip == m_AudioSettings.ApparatusLower)
            return;

        m_ApparatusAudioSource.Stop();
        m_ApparatusAudioSource.clip = m_AudioSettings.ApparatusLower;
        m_ApparatusAudioSource.Play();
    }

    private void StopApparatusSounds()
    {
        if (m_ApparatusAudioSource != null)
        {
            m_ApparatusAudioSource.Stop();
            // Clearing the clip resets the already-set checks, so the next movement plays its
            // sound from the start.
            m_ApparatusAudioSource.clip = null;
        }
    }

    /// <summary>
    /// Searches depth-first for nodes named WHEELP. Such a node becomes a wheel if it has a direct
    /// child named WHEELC, and either way its own subtree is not searched further. A name ending in
    /// S marks a steering wheel.
    /// </summary>
    private void CollectWheels(Transform current)
    {
        if (current.name.StartsWith("WHEELP"))
        {
            Transform centre = null;
            foreach (Transform t in current)
            {
                if (t.name.StartsWith("WHEELC"))
                {
                    centre = t;
                    break;
                }
            }

            if (centre != null)
            {
                m_Wheels.Add(new VehicleWheel()
                {
                    Centre = centre,
                    Radius = Mathf.Abs(centre.position.y - current.position.y),
                    Position = current,
                    Turns = current.name.EndsWith("S")
                });
            }
        }
        else
        {
            foreach (Transform t in current)
            {
                CollectWheels(t);
            }
        }
    }

    private void UpdateWheels()
    {
        foreach (VehicleWheel wheel in m_Wheels)
        {
            // Spins by m_Speed / Radius degrees each tick, without the time step: at speed 10 with
            // radius 0.5, that is 20 degrees per tick.
            wheel.Centre.Rotate(Vector3.right, m_Speed / wheel.Radius);

            if (wheel.Turns)
            {
                // This overwrites the local rotation outright at half the turn speed, read as
                // degrees.
                wheel.Position.localRotation = Quaternion.AngleAxis(m_TurnSpeed * 0.5f, m_WheelUp);
            }
        }
    }

    private void CollectApparatusPitch()
    {
        m_ApparatusPitchBone = transform.FindRecursive("PITCH01");
    }
    /// <summary>
    /// Pitches the bone by the yoke within the min to max range and plays a raise or lower loop
    /// while it actually moves. It stops the loop when the input is idle or the bone is pinned at a
    /// limit.
    /// </summary>
    private void UpdateApparatus()
    {
        if (m_ApparatusPitchBone == null)
            return;

        bool isMoving = !Mathf.Approximately(0, m_PawnControl.ApparatusYoke.y);
        if (isMoving)
        {
            float rotateAmount = m_PhysicsSettings.ApparatusPitchRate * -m_PawnControl.ApparatusYoke.y * Time.fixedDeltaTime;

            // Range is half the span and origin is its midpoint; with min -30 and max 30, range is
            // 30 and origin 0.
            float range = (m_PhysicsSettings.ApparatusPitchMax - m_PhysicsSettings.ApparatusPitchMin) * 0.5f;
            float origin = m_PhysicsSettings.ApparatusPitchMax - range;

            var pitch = m_ApparatusPitchBone.localEulerAngles;
            float oldRotation = pitch.x;
            pitch.x += rotateAmount;

            // Euler angles come back in 0..360, so this maps them to -180..180 relative to the
            // origin. For example, 325 gives 865 % 360 = 145, then 145 - 180 = -35, which is
            // beyond 30 and is clamped to -30.
            var val = ((pitch.x + 540) % 360) - 180 - origin;
            if (Mathf.Abs(val) > range)
            {
                pitch.x = range * Mathf.Sign(val) + origin;
            }

            m_ApparatusPitchBone.localEulerAngles = pitch;

            var newRotation = pitch.x;

            // The % 360 makes a clamp that only changes the representation count as no movement:
            // old 330 and new -30 differ by 360, which gives 0, so the sounds stop at the limit.
            if (Mathf.Abs(newRotation - oldRotation) % 360 > 0.1f)
            {
                // A positive yoke lowers pitch.x because of the minus sign above, but it plays the
                // raise sound.
                if (m_PawnControl.ApparatusYoke.y > 0)
                {
                    PlayApparatusRaiseSound();
                }
                else
                {
                    PlayApparatusLowerSound();
                }
            }
            else
            {
                StopApparatusSounds();
            }
        }
        else
        {
            StopApparatusSounds();
        }
    }

    private void Awake()
    {
        m_Animator = GetComponentInChildren<Animator>();

        m_PawnControl = GetComponent<PawnControl>();
        m_PawnControl.OnUseRequested += OnUseRequested;
        m_PawnControl.OnHornRequested += OnHornRequested;

        m_RigidBody = GetComponent<Rigidbody>();

        if (m_SFXAudioSource != null)
        {
            // Instantiating a component clones its whole GameObject, here as a child of the SFX
            // source, giving an independent looping source with the same settings.
            m_ApparatusAudioSource = Instantiate(m_SFXAudioSource, m_SFXAudioSource.transform);
            m_ApparatusAudioSource.loop = true;
        }    

        // Wheels and the pitch bone are found once here, so children added later are not picked
        // up.
        CollectWheels(transform);

        CollectApparatusPitch();
    }

    /// <summary>
    /// Steering and throttle are updated before Move so the body uses this tick's speeds; audio,
    /// wheels and apparatus then read those same values.
    /// </summary>
    private void FixedUpdate()
    {
        ApplySteering();
        ApplyThrottle();
        Move();

        UpdateEngineAudio();
        UpdateWheels();
        UpdateApparatus();
    }

    private void OnDestroy()
    {
        // Unsubscribes so the PawnControl's events no longer point at this destroyed component.
        m_PawnControl.OnUseRequested -= OnUseRequested;
        m_PawnControl.OnHornRequested -= OnHornRequested;
    }
}
