// Stand-in for the Unity engine's audio: nothing is heard; a source keeps its clip, volume, mute and loop,
// and plays for the clip's length (simulated time) or until stopped when it loops.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        float seconds = 1f;

        public float length
        {
            get { return seconds; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip();
            clip.name = name;
            clip.seconds = frequency > 0 ? lengthSamples / (float)frequency : 0f;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool mute;
        public bool loop;
        public bool playOnAwake = true;
        float playedAt = -1f;

        public bool isPlaying
        {
            get { return playedAt >= 0f && clip != null && (loop || Time.time < playedAt + clip.length); }
        }

        public void Play()
        {
            playedAt = Time.time;
        }

        public void Stop()
        {
            playedAt = -1f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}
