using UnityEngine;
using TMPro;

namespace IxdaBex
{
    /// <summary>
    /// The reward popup: shows a reward's name and icon; its collect button grants the reward once
    /// and closes the popup.
    /// </summary>
    public class RewardPopup : MonoBehaviour
    {
        public TMP_Text rewardName;
        public Transform iconParent;

        private Reward reward;
        private GameObject icon;

        public void SetReward(Reward reward)
        {
            this.reward = reward;
            rewardName.text = reward.TranslatedName;
            if (icon)
            {
                Destroy(icon);
            }
            icon = reward.InstantiateIcon(iconParent);
        }

        /// <summary>
        /// Called by the collect button; the reward is cleared first so a second tap grants nothing.
        /// </summary>
        public void Collect()
        {
            if (reward == null)
            {
                return;
            }
            var collected = reward;
            reward = null;
            collected.DoCollect();
            GetComponentInParent<Dialog>().CloseDialog();
        }
    }
}
