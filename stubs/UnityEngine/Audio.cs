// Stand-in for Unity's audio: clips are silent placeholders and no sound is made; sources and the
// low-pass filter keep the state that a run shows.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        private float startedAt;
        private bool playing;

        // A clip that does not loop stops when its length has played.
        public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime - startedAt < clip.length);

        public void Play()
        {
            playing = true;
            startedAt = Time.unscaledTime;
        }

        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip oneShot) { }
    }

    public sealed class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }
}
