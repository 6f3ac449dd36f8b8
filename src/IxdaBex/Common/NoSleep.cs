/*
 * Stops the device screen from dimming or sleeping, set once when the component starts.
 */
using UnityEngine;

namespace IxdaBex.Common
{
    [AddComponentMenu("IxdaBex/Scene/No Sleep")]
    public class NoSleep : MonoBehaviour
    {
        // Use this for initialization
        private void Start()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }
}
