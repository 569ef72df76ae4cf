// Stand-in for the Unity engine's audio (AudioClip, AudioSource): nothing is heard; a source keeps its play
// state and counts the one-shots it was asked to play, so a test can tell whether a sound was played.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        AudioClip() { }
        public AudioClip(string name, float length = 0f)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool mute;
        public bool loop;
        bool playing;
        float oneShotEnd;

        // Host: how many one-shots were played, and the last one.
        public int OneShotCount { get; private set; }
        public AudioClip LastOneShot { get; private set; }

        // True from Play until Stop or Pause, and while a one-shot lasts (its clip's length, in unscaled time).
        public bool isPlaying { get { return playing || Time.unscaledTime < oneShotEnd; } }

        public void Play() { playing = clip != null; }
        public void Pause() { playing = false; }
        public void Stop()
        {
            playing = false;
            oneShotEnd = 0f;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            OneShotCount++;
            LastOneShot = clip;
            oneShotEnd = System.Math.Max(oneShotEnd, Time.unscaledTime + clip.length);
        }
    }
}
