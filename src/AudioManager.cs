/*
 * Gives scripts one shared place to play clips: Instance points at this object, and its
 * AudioSource plays each clip once without cutting off the others.
 */
using UnityEngine;

/// <summary>
/// Plays the sound effects, each once, through the AudioSource beside it.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager  Instance { get; private set; }

    public AudioClip            acButtonClick;

    private AudioSource         m_AudioSource;

    //-----------------------------------------------------------
    void Awake()
    {
        // Each Awake overwrites Instance, so the AudioManager awoken last is the one every caller
        // reaches.
        Instance = this;
        // PlayClip uses this source, so the object must carry an AudioSource.
        m_AudioSource = GetComponent<AudioSource>();
    }

    //-----------------------------------------------------------
    public void PlayClip(AudioClip clip)
    {
        m_AudioSource.PlayOneShot(clip);
    }

    //-----------------------------------------------------------
    public void PlayButtonClick()
    {
        PlayClip(acButtonClick);
    }
}
