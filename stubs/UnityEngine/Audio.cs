// Stand-in for the Unity engine's audio (AudioClip, AudioSource): nothing is heard; a source keeps its play
// state and counts the one-shots it was asked to play, so a test can tell whether a sound was played.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        bool playing;

        // Host: how many one-shots were played, and the last one.
        public int OneShotCount { get; private set; }
        public AudioClip LastOneShot { get; private set; }

        // True from Play until Stop.
        public bool isPlaying { get { return playing; } }

        public void Play() { playing = clip != null; }
        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            OneShotCount++;
            LastOneShot = clip;
        }
    }
}
