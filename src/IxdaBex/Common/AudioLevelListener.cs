using UnityEngine;

namespace IxdaBex.Common
{
    /// <summary>
    /// Measures how loud the game sounds right now.
    /// </summary>
    public static class AudioLevelListener
    {
        private static readonly float[] samples = new float[256];

        /// <summary>
        /// Root mean square of the latest output samples: 0 for silence, about 0.7 for a full-scale
        /// sine.
        /// </summary>
        public static float getVolume()
        {
            AudioListener.GetOutputData(samples, 0);
            float sum = 0f;
            foreach (var s in samples)
            {
                sum += s * s;
            }
            return Mathf.Sqrt(sum / samples.Length);
        }
    }
}
