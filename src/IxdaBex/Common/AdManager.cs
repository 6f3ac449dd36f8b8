using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;

namespace IxdaBex.Common
{
    /// <summary>
    /// Shows ads through the ads service, paced like SceneUtil's: an ad needs minTriggersPerAd
    /// triggers and minTimeBetweenAds seconds since the last one. No ad shows once ads are turned
    /// off in SavedData.
    /// </summary>
    [RequireComponent(typeof(Singleton))]
    public class AdManager : Action
    {
        public int minTriggersPerAd = 3;
        public float minTimeBetweenAds = 60f;
        public UnityEvent onBeforeAdStart = new UnityEvent();
        public UnityEvent onAdCancelled = new UnityEvent();

        private int triggerCount;
        private int lastTriggerAdShown;
        private float lastTimeAdShown;

        public override void Trigger()
        {
            ++triggerCount;
            if (triggerCount - lastTriggerAdShown >= minTriggersPerAd && Time.time > lastTimeAdShown + minTimeBetweenAds)
            {
                ShowAd();
            }
        }

        public void ShowAd()
        {
            if (!SavedData.AdsEnabled || !Advertisement.IsReady())
            {
                return;
            }
            lastTriggerAdShown = triggerCount;
            lastTimeAdShown = Time.time;
            onBeforeAdStart.Invoke();
            Advertisement.Show(new ShowOptions { resultCallback = OnAdResult });
        }

        /// <summary>
        /// An ad grants nothing, so the hold taken before it starts is released whatever the
        /// result.
        /// </summary>
        private void OnAdResult(ShowResult result)
        {
            onAdCancelled.Invoke();
        }
    }
}
