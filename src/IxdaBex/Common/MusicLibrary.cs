/*
 * Adds a looping, fully 2D AudioSource to its own object in Awake, sets its volume there and again
 * on every MusicVolume change, then picks and plays one track in Start and unsubscribes in
 * OnDestroy; Awake must create the source before UpdateVolume can run.
 */
using UnityEngine;

namespace IxdaBex.Common
{
    /// <summary>
    /// Loops one of its tracks at the MusicVolume preference times VolumeMultiplier, and follows
    /// the preference when it changes.
    /// </summary>
    public class MusicLibrary : MonoBehaviour
    {
        public AudioClip[] tracks;

        /// <summary>
        /// Starts at 1, so the preference volume applies unchanged until a caller scales it.
        /// </summary>
        private float volumeMultiplier = 1f;
        private AudioSource source;

        public float VolumeMultiplier
        {
            get { return volumeMultiplier; }
            set
            {
                volumeMultiplier = value;
                UpdateVolume();
            }
        }

        private void Awake()
        {
            source = gameObject.AddComponent<AudioSource>();
            source.spatialBlend = 0;
            source.loop = true;
            Preferences.get(Preferences.Key.MusicVolume).OnChanged.AddListener(UpdateVolume);
            UpdateVolume();
        }

        private void Start()
        {
            if (tracks.Length > 0)
            {
                // The int form of Random.Range never returns its upper bound, so any index from 0
                // to Length - 1 can come up.
                source.clip = tracks[UnityEngine.Random.Range(0, tracks.Length)];
                source.Play();
            }
        }

        private void OnDestroy()
        {
            Preferences.get(Preferences.Key.MusicVolume).OnChanged.RemoveListener(UpdateVolume);
        }

        private void UpdateVolume()
        {
            // For example, a preference of 0.8 with a multiplier of 0.5 gives 0.4.
            source.volume = Preferences.getPreferenceValue<float>(Preferences.Key.MusicVolume) * volumeMultiplier;
        }
    }
}
