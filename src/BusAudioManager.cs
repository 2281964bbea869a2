/*
 * Plays the bus engine's sounds on the one AudioSource its object must have: looping while driving
 * or idling, once when halting. Each call replaces the clip.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BusAudioManager : MonoBehaviour
{
    public static BusAudioManager Instance { get; private set; }

    [Header("Engine Clips")]
    [SerializeField] private AudioClip drivingLoop;
    [SerializeField] private AudioClip haltingClip;
    [SerializeField] private AudioClip idleLoop;

    private AudioSource engineSource;

    private void Awake()
    {
        // Each new instance takes Instance, unlike AudioManager, which keeps its first.
        Instance = this;
        engineSource = GetComponent<AudioSource>();
    }

    public void PlayDriving() => Play(drivingLoop, true);

    public void PlayHalting() => Play(haltingClip, false);

    public void PlayIdle() => Play(idleLoop, true);

    private void Play(AudioClip clip, bool loop)
    {
        engineSource.clip = clip;
        engineSource.loop = loop;
        engineSource.Play();
    }
}
