/*
 * Plays a looping engine sound on a traffic car. The clip is picked at random from the vehicle
 * audio settings on wake. Each physics step, the pitch is set from the car's speed as a fraction
 * of Topspeed, through the settings' pitch curve.
 */
using System;
using TrafficSimulation;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(TrafficSimulation.VehiclePhysics))]
[RequireComponent(typeof(Rigidbody))]
public class TrafficSimCarAudio : MonoBehaviour
{
    [SerializeField] private VehicleAudio   m_AudioSettings;

    private AudioSource                     m_EngineAudioSource;
    private Rigidbody                       m_RigidBody;
    private TrafficSimulation.VehiclePhysics m_VehiclePhysics;

    private AudioClip                       m_EngineAudioLoop;

    private void UpdateEngineAudio()
    {
        // Without settings or a picked clip, the car stays silent.
        if (!m_AudioSettings || !m_EngineAudioLoop)
        {
            return;
        }
        
        // The clip is started here rather than in Awake, so it restarts if something else stops
        // the source.
        if (!m_EngineAudioSource.isPlaying)
        {
            m_EngineAudioSource.clip = m_EngineAudioLoop;
            m_EngineAudioSource.loop = true;
            m_EngineAudioSource.Play();
        }
        
        // With the default curve, half of Topspeed gives a ratio of 0.5 and so a pitch of 1.5,
        // between the keys 1.0 at 0 and 2.0 at 1.
        var speedRatio = m_RigidBody.velocity.magnitude / m_VehiclePhysics.Topspeed;
        
        
        m_EngineAudioSource.pitch = m_AudioSettings.EnginePitchShift.Evaluate(speedRatio);
    }

    private void FixedUpdate()
    {
        UpdateEngineAudio();
    }

    private void Awake()
    {
        m_EngineAudioSource = GetComponent<AudioSource>();
        m_RigidBody = GetComponent<Rigidbody>();
        m_VehiclePhysics = GetComponent<TrafficSimulation.VehiclePhysics>();
        m_EngineAudioLoop = m_AudioSettings ? m_AudioSettings.EngineLoops?.RandomClip : null;
    }
}
