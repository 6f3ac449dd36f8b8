using UnityEngine;

/// <summary>
/// What the achievement manager, saved data and the achievement bar read and change on an
/// achievement.
/// </summary>
public interface IAchievement
{
    string Id { get; }
    string Name { get; }
    Texture Icon { get; }
    Reward Reward { get; }
    bool RewardCollected { get; set; }
    AchievementType Type { get; }
    float ValueRequired { get; }
    float ValueAchieved { get; set; }
    bool Achieved { get; set; }
    bool Cumulative { get; }
    string[] Replacements { get; }
}

/// <summary>
/// The game event an achievement counts.
/// </summary>
public enum AchievementType
{
    Points,
    TimeMinutes,
    Spend,
    Balls,
    Share,
    Coins
}
