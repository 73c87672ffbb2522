/*
 * Keeps one looping music player alive across scenes. The first instance to wake becomes the
 * shared instance and survives scene loads, and later copies remove themselves. PlayMusic restarts
 * playback only when nothing is playing or a different clip is asked for.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BGMController : MonoBehaviour
{
    private AudioSource m_BGMAudioSource;

    private static BGMController s_Instance;
    public static BGMController Instance
    {
        get => s_Instance;
        private set => s_Instance = value;
    }

    public void PlayMusic(AudioClip clip)
    {
        if (!m_BGMAudioSource.isPlaying || m_BGMAudioSource.clip != clip)
        {
            m_BGMAudioSource.clip = clip;
            m_BGMAudioSource.loop = true;
            m_BGMAudioSource.Play();
        }
    }

    public void StopMusic()
    {
        m_BGMAudioSource.Stop();
    }

    private void Awake()
    {
        if (!Instance)
        {
            Instance = this;
            m_BGMAudioSource = GetComponent<AudioSource>();
            DontDestroyOnLoad(this);
        }
        else
        {
            // Destroy(this) removes only this component, so a duplicate's GameObject and
            // AudioSource stay in the scene.
            Destroy(this);
        }
    }
}
