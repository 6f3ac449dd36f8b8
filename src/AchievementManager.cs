/*
 * Turns game events into progress on each configured achievement and tells listeners about
 * progress, completions and collected rewards. Each event handler passes a value and a filter to
 * CheckAchievements, which finds the unfinished achievements of that type. Cumulative achievements
 * add the value to a running total, and the others keep the latest value as a best. CollectReward
 * and IsRewardAvailable read the same Achieved, Reward and RewardCollected flags, so a reward is
 * only offered and collected once.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class AchievementManager : MonoBehaviour
{
    public AchievementObject[] achievements;
    public AchievementEvent OnAchievement = new AchievementEvent();
    public StringEvent OnAchievementId = new StringEvent();
    public AchievementEvent OnRewardCollected = new AchievementEvent();

    #region Achievement Events

    #region Points

    /// <summary>
    /// Takes a single score as a best value, so only non-cumulative Points achievements are
    /// checked.
    /// </summary>
    public void OnScoreRecorded(int score)
    {
        CheckAchievements(AchievementType.Points, score, CumulativeFilter.High);
    }

    /// <summary>
    /// Adds score to the running total of cumulative Points achievements only.
    /// </summary>
    public void OnScoreIncremented(int score)
    {
        CheckAchievements(AchievementType.Points, score, CumulativeFilter.Cumulative);
    }

    #endregion

    #region Play Time

    public void OnPlayTimeIncremented(float seconds)
    {
        // Converts seconds to minutes to match TimeMinutes, e.g. 90 seconds gives 1.5.
        float value = seconds * 0.0166666667f;

        CheckAchievements(AchievementType.TimeMinutes, value, CumulativeFilter.Cumulative);
    }

    #endregion

    #region Balls

    public void OnBallPurchased(IxdaBex.Ball ball)
    {
        int coins = ball.PriceCoins;
        // Uses the default All filter, so coins spent count toward both running-total and
        // best-value Spend achievements.
        CheckAchievements(AchievementType.Spend, coins);

        CheckAchievements(AchievementType.Balls, 1);
    }

    #endregion

    #region Share

    public void OnGameShared(int totalShares)
    {
        CheckAchievements(AchievementType.Share, totalShares);
    }

    #endregion

    #region Coins

    public void OnCoinsIncremented(int coins)
    {
        CheckAchievements(AchievementType.Coins, coins, CumulativeFilter.Cumulative);
    }

    public void OnCoinsUpdated(int coins)
    {
        CheckAchievements(AchievementType.Coins, coins, CumulativeFilter.High);
    }

    #endregion

    #endregion

    public void CollectReward(IAchievement a)
    {
        // Checking RewardCollected first keeps repeated calls from collecting the same reward
        // again.
        if (a.Achieved && a.Reward && !a.RewardCollected)
        {
            a.Reward.InitiateCollect();

            a.RewardCollected = true;
            OnRewardCollected.Invoke(a);
        }
    }

    public bool IsRewardAvailable
    {
        get
        {
            foreach (var a in achievements)
            {
                if (a.Achieved && a.Reward && !a.RewardCollected)
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Achievements that are already complete are skipped, so completion events fire once per
    /// achievement.
    /// </summary>
    private void CheckAchievements(AchievementType type, float value, CumulativeFilter filter = CumulativeFilter.All)
    {
        foreach (var a in achievements)
        {
            if (a.Achieved)
                continue;

            if (a.Type != type)
                continue;

            // High checks only best-value achievements, and Cumulative checks only running totals.
            if(a.Cumulative && filter == CumulativeFilter.High)
                continue;

            if(!a.Cumulative && filter == CumulativeFilter.Cumulative)
                continue;

            // For example, with 80 achieved and 25 added, a cumulative total becomes 105, while a
            // non-cumulative one becomes 25.
            if (a.Cumulative)
                a.ValueAchieved = a.ValueAchieved + value;
            else
                a.ValueAchieved = value;

            // Reaching exactly ValueRequired also counts, so 100 of 100 completes the achievement.
            if (a.ValueRequired <= a.ValueAchieved)
                a.Achieved = true;

            // Cumulative achievements report every step of progress, and non-cumulative ones
            // report only on completion.
            if (a.Cumulative || a.Achieved)
            {
                OnAchievement.Invoke(a);
                OnAchievementId.Invoke(a.Id);
            }
        }
    }

    #region Unity Events

    [Serializable]
    public class AchievementEvent : UnityEvent<IAchievement> { }

    [Serializable]
    public class StringEvent : UnityEvent<string> { }

    #endregion

    private enum CumulativeFilter
    {
        /// <summary>
        /// Both cumulative and non-cumulative achievements are checked.
        /// </summary>
        All,
        /// only non-cumulative achievements are checked
        High,
        /// only cumulative achievements are checked
        Cumulative
    }
}
