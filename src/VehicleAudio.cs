/*
 * Defines two data assets. VehicleAudio groups the sound settings: engine loops, the
 * speed-to-pitch curve, enter and exit clips, horns, and apparatus raise and lower clips.
 * VehiclePhysics holds limits for turning, engine, reverse, braking and apparatus pitch. It also
 * caches squared speed limits so they can be compared with squared speeds. Both expose their
 * values only through read-only properties.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[CreateAssetMenu(fileName = "New Vehicle Audio", menuName = "GGJ/Vehicle Audio")]
public class VehicleAudio : ScriptableObject
{
    [SerializeField] private AudioCollection            m_EngineLoops;
    
    /// <summary>
    /// The default curve is 1 at rest and 2 at a ratio of 1 or -1, so full speed either way doubles
    /// the engine pitch. The flat keys make a ratio of 0.5 give exactly 1.5.
    /// </summary>
    [SerializeField] private AnimationCurve             m_EnginePitchShift = new AnimationCurve(
        new Keyframe(-1.0f, 2.0f), new Keyframe(0.0f, 1.0f), new Keyframe(1.0f, 2.0f));
    
    [SerializeField] private AudioClip                  m_Enter;
    [SerializeField] private AudioClip                  m_Exit;
    
    [SerializeField] private AudioCollection            m_HornSounds;
    
    
    [SerializeField] private AudioClip                  m_ApparatusRaise;
    [SerializeField] private AudioClip                  m_ApparatusLower;

    public AudioCollection      EngineLoops         => m_EngineLoops;
    public AnimationCurve       EnginePitchShift    => m_EnginePitchShift;
    public AudioClip            Enter               => m_Enter;
    public AudioClip            Exit                => m_Exit;
    public AudioCollection      Horns               => m_HornSounds;
    
    public AudioClip            ApparatusRaise      => m_ApparatusRaise;
    public AudioClip            ApparatusLower      => m_ApparatusLower;
}



/// <summary>
/// Not the same type as TrafficSimulation.VehiclePhysics, which TrafficSimCarAudio requires and
/// reads Topspeed from.
/// </summary>
[CreateAssetMenu(fileName = "New Vehicle Physics", menuName = "GGJ/Vehicle Physics")]
public class VehiclePhysics : ScriptableObject
{
    [SerializeField] private float                      m_TurnAcceleration = 1.0f;
    [SerializeField] private float                      m_MaxAngularVelocity = 10.0f;
    [SerializeField] private float                      m_TurnBreaking = 0.2f;
    
    [SerializeField] private float                      m_EngineAcceleration = 1.0f;
    [SerializeField] private float                      m_MaxVelocity = 10.0f;
    /// <summary>
    /// Not serialized. It is recomputed from m_MaxVelocity in OnEnable and OnValidate.
    /// </summary>
    private float                                       m_SqrMaxVelocity;
    
    [SerializeField] private float                      m_EngineReverseAcceleration = 0.5f;
    /// <summary>
    /// Negative by default. Squaring drops the sign, so -5 is cached as 25.
    /// </summary>
    [SerializeField] private float                      m_MaxReverseVelocity = -5.0f;
    private float                                       m_SqrMaxReverseVelocity;
    
    [SerializeField] private float                      m_EngineBreaking = 0.5f;
    
    [SerializeField] private float                      m_ApparatusPitchMax = 90.0f;
    [SerializeField] private float                      m_ApparatusPitchMin = -10.0f;
    [SerializeField] private float                      m_ApparatusPitchRate = 5.0f;

    public float TurnAcceleration => m_TurnAcceleration;
    public float TurnBreaking => m_TurnBreaking;
    public float MaxAngularVelocity => m_MaxAngularVelocity;
    
    public float EngineAcceleration => m_EngineAcceleration;
    public float MaxVelocity => m_MaxVelocity;
    public float SqrMaxVelocity => m_SqrMaxVelocity;
    
    public float EngineReverseAcceleration => m_EngineReverseAcceleration;
    public float MaxReverseVelocity => m_MaxReverseVelocity;
    public float SqrMaxReverseVelocity => m_SqrMaxReverseVelocity;
    
    public float EngineBreaking => m_EngineBreaking;
    
    public float ApparatusPitchMax => m_ApparatusPitchMax;
    public float ApparatusPitchMin => m_ApparatusPitchMin;
    public float ApparatusPitchRate => m_ApparatusPitchRate; 

    /// <summary>
    /// With the defaults, 10 and -5 give 100 and 25. These squares can be compared with a squared
    /// speed without taking a square root.
    /// </summary>
    private void CalculateSqrValues()
    {
        m_SqrMaxVelocity = m_MaxVelocity * m_MaxVelocity;
        m_SqrMaxReverseVelocity = m_MaxReverseVelocity * m_MaxReverseVelocity;
    }

    private void OnEnable()
    {
        CalculateSqrValues();
    }

    /// <summary>
    /// Runs the calculation again after Inspector edits, so the cached squares follow changed
    /// limits in the editor.
    /// </summary>
    private void OnValidate()
    {
        CalculateSqrValues();
    }
}
