/*
 * Each frame, reads one player's input actions and writes them to the pawn it possesses. It keeps
 * a static list of enabled controllers that the join screen and PlayerSpawner walk through. Each
 * instance takes the next player index when it is created. A controller that is enabled with no
 * pawn asks the active PlayerSpawner to hand out pawns.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections.Generic;

[RequireComponent(typeof(PlayerInput))]
public class PlayerController : MonoBehaviour
{
    [SerializeField] private PawnControl               m_PossessedPawn;
    
    /// <summary>
    /// This initializer runs once per instance, so the first controller created gets index 0, the
    /// next gets 1, and so on.
    /// </summary>
    public int                              PlayerIndex         { get; private set; } = s_NextPlayerIndex++;
    private PlayerInput                     m_Input;
    private InputAction                     m_SteerInputAction;
    private InputAction                     m_ThrottleInputAction;
    private InputAction                     m_UseInputAction;
    private InputAction                     m_HornInputAction;
    private InputAction                     m_ApparatusInputAction;

    private static List<PlayerController>   s_ActiveControllers     = new List<PlayerController>();
    public static IReadOnlyList<PlayerController> ActivePlayerControllers => s_ActiveControllers;
    
    private static int                      s_NextPlayerIndex       = 0;
    
    public PawnControl PossessedPawn => m_PossessedPawn;

    public void Possess(PawnControl pawn)
    {
        // The old pawn's inputs are zeroed because it gets no more updates from this controller
        // and would otherwise keep its last steering and throttle.
        if (m_PossessedPawn)
        {
            m_PossessedPawn.SteeringYoke = Vector2.zero;
            m_PossessedPawn.Throttle = 0;
            m_PossessedPawn.ApparatusYoke = Vector2.zero;
            m_PossessedPawn.OwningPlayerIndex = 0;
        }

        m_PossessedPawn = pawn;
        pawn.OwningPlayerIndex = PlayerIndex;
    }

    private void UpdatePawnInput()
    {
        if (m_PossessedPawn)
        {
            m_PossessedPawn.SteeringYoke = m_SteerInputAction.ReadValue<Vector2>();
            m_PossessedPawn.Throttle = m_ThrottleInputAction.ReadValue<float>();
            m_PossessedPawn.ApparatusYoke = m_ApparatusInputAction.ReadValue<Vector2>();
            
            // triggered is true only in the frame the action fires, so Use and Horn each fire once
            // per press, not every frame while held.
            if (m_UseInputAction.triggered)
            {
                m_PossessedPawn.RequestUse(this);
            }
            if (m_HornInputAction.triggered)
            {
                m_PossessedPawn.RequestHorn();
            }
        }
    }

    private void AddToActiveList()
    {
        // Awake and OnEnable both call this, and the Contains check keeps the same controller from
        // being added twice.
        if (enabled && !s_ActiveControllers.Contains(this))
        {
            s_ActiveControllers.Add(this);
        }
    }

    private void RemoveFromActiveList()
    {
        s_ActiveControllers.Remove(this);
    }
    
    private void Awake()
    {
        AddToActiveList();

        m_Input = GetComponent<PlayerInput>();
        
        // Actions are looked up by name in the current action map, so that map must define Steer,
        // Throttle, Use, Horn and Apparatus.
        m_SteerInputAction = m_Input.currentActionMap["Steer"];
        m_ThrottleInputAction = m_Input.currentActionMap["Throttle"];
        m_UseInputAction = m_Input.currentActionMap["Use"];
        m_HornInputAction = m_Input.currentActionMap["Horn"];
        m_ApparatusInputAction = m_Input.currentActionMap["Apparatus"];
    }

    private void OnEnable()
    {
        AddToActiveList();
        if (!m_PossessedPawn)
        {
            // The null check lets players join in scenes that have no PlayerSpawner, such as the
            // frontend.
            PlayerSpawner.ActiveController?.SpawnPlayerPawns();
        }
    }

    private void OnDisable()
    {
        RemoveFromActiveList();
    }

    private void Update()
    {
        UpdatePawnInput();
    }

    private void OnDestroy()
    {
        RemoveFromActiveList();
    }
}
