/*
 * Keeps a list of audio clips as an asset and shuffles that list each time the asset is enabled,
 * if shuffling is ticked. Clips are handed out either at random or by an index that wraps past the
 * end of the list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Audio Collection", menuName = "GGJ/Audio Collection")]
public class AudioCollection : ScriptableObject
{
    [SerializeField] private bool                           m_RandomShuffle;
    [SerializeField] private List<AudioClip>                m_Clips = new List<AudioClip>();

    public IReadOnlyList<AudioClip> Clips => m_Clips;

    /// <summary>
    /// An empty list returns null here instead of throwing.
    /// </summary>
    public AudioClip RandomClip => m_Clips.Count > 0 ? m_Clips[Random.Range(0, m_Clips.Count)] : null;
    /// <summary>
    /// With three clips, index 4 returns clip 1. An empty list makes the modulo throw.
    /// </summary>
    public AudioClip ClipAtIndexWrapped(int index) => m_Clips[index % m_Clips.Count];

    private void OnEnable()
    {
        if (m_RandomShuffle)
        {
            m_Clips.ShuffleFisherYates();
        }
    }
}
