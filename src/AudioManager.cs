/*
 * Plays music and one-shot effects on two sources for the whole game. Awake keeps the first
 * instance across scene loads and sets the default volumes; later calls change the music source
 * only.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; private set; }

    [Header("Sources")]
    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioSource sfxSource;

    [Header("Volumes")]
    [SerializeField, Range(0f, 1f)] private float defaultMusicVolume = 0.7f;
    [SerializeField, Range(0f, 1f)] private float defaultSFXVolume = 1f;

    // One for the whole game: the first one is kept across scenes, later ones remove themselves.
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        // Only the kept instance sets volumes; a duplicate has returned above.
        musicSource.volume = defaultMusicVolume;
        sfxSource.volume = defaultSFXVolume;
    }

    public bool IsMusicPlaying => musicSource.isPlaying;

    public void PlayMusic(AudioClip clip, bool loop)
    {
        musicSource.clip = clip;
        musicSource.loop = loop;
        musicSource.Play();
    }

    public void StopMusic() => musicSource.Stop();

    public void PlaySFX(AudioClip clip) => sfxSource.PlayOneShot(clip);

    /// <summary>
    /// Changes only the source; defaultMusicVolume stays as set, so GetDefaultMusicVolume can
    /// restore it.
    /// </summary>
    public void SetMusicVolume(float volume) => musicSource.volume = volume;

    public float GetDefaultMusicVolume() => defaultMusicVolume;

    public void RestoreDefaultSFXVolume() => sfxSource.volume = defaultSFXVolume;
}
