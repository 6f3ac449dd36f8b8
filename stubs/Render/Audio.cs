// Stands in for the engine's audio: AudioSource, AudioClip, AudioListener. No sound is made: every
// Play and PlayOneShot is kept in StandIn.Host.Sounds, and clips are silent placeholders.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear }

    public class AudioClip : Object
    {
        /// <summary>A silent clip of the given length in seconds, for the host to hand to the game.</summary>
        public AudioClip(string name, float length = 1f) { this.name = name; this.length = length; }
        public float length { get; }
    }

    public class AudioSource : Behaviour
    {
        float _playedAt = -1f; // unscaled time of the last Play, -1 once stopped

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }

        /// <summary>Playing from Play until Stop, or until the clip's end when not looping (sound runs on real, unscaled time).</summary>
        public bool isPlaying => _playedAt >= 0f && clip != null && isActiveAndEnabled
            && (loop || Time.unscaledTime - _playedAt < clip.length);

        public void Play()
        {
            _playedAt = Time.unscaledTime;
            StandIn.Host.Sounds.Add(new StandIn.Host.Sound(this, clip, volume, 1f, false, Time.time));
        }

        public void Stop() => _playedAt = -1f;

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale) =>
            StandIn.Host.Sounds.Add(new StandIn.Host.Sound(this, clip, volume, volumeScale, true, Time.time));

        protected internal override void OnStandInAwake()
        {
            _playedAt = -1f; // a copy made by Instantiate starts silent
            if (playOnAwake && clip != null) Play();
        }
    }

    public class AudioListener : Behaviour
    {
        static AudioListener() => StandIn.Host.OnReset += () => volume = 1f;

        public static float volume { get; set; } = 1f;

        /// <summary>
        /// The samples of what plays now on one channel. Every clip here is a silent placeholder,
        /// so the mix of whatever plays is silence.
        /// </summary>
        public static void GetOutputData(float[] samples, int channel) => System.Array.Clear(samples);
    }
}
