// Stand-in for Unity's audio: clips are silent placeholders and no sound is made; sources and the
// low-pass filter keep the state that a run shows.
namespace UnityEngine;

public sealed class AudioClip : Object
{
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new() { name = name };
}

public sealed class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool loop;
    public float volume = 1f;
    public bool isPlaying { get; private set; }

    public void Play() => isPlaying = clip != null;
    public void Stop() => isPlaying = false;
    public void PlayOneShot(AudioClip oneShot) { }
}

public sealed class AudioLowPassFilter : Behaviour
{
    public float cutoffFrequency = 5000f;
}
