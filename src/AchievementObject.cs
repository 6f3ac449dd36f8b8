/*
 * Defines one achievement as an asset that holds its fixed settings, such as id, text, icon,
 * reward, type, required value and whether it counts a running total. It also holds the live
 * progress that the manager changes. CollectReward passes the achievement to the shared manager,
 * which decides whether the reward can be collected.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AchievementObject", menuName = "Slidey Ball/Achievement", order = 1)]
public class AchievementObject : ScriptableObject, IAchievement
{
    [SerializeField] private string _id;
    [SerializeField] private string _name;
    [SerializeField] private string _description;
    [SerializeField] private Texture _icon;
    [SerializeField] private Reward _reward;
    [SerializeField] private bool _rewardCollected;
    [SerializeField] private AchievementType _type;
    [SerializeField] private float _valueRequired;
    /// <summary>
    /// This field is private and not marked for serialization, so Unity does not save progress with
    /// the asset.
    /// </summary>
    private float _valueAchieved;
    [SerializeField] private bool _hidden;
    [SerializeField] private string _prereqId;
    /// <summary>
    /// This flag is not serialized either, so completion is kept only in memory.
    /// </summary>
    private bool _achieved;
    [SerializeField] private bool _cumulative;

    public string Id { get { return _id; } }
    public string Name { get { return _name; } }
    public string Description { get { return _description; } }
    public Texture Icon { get { return _icon; } }
    public Reward Reward { get { return _reward; } }

    public bool RewardCollected
    {
        get { return _rewardCollected; }
        set { _rewardCollected = value; }
    }

    public void CollectReward()
    {
        // The manager checks the achievement's state and sets RewardCollected itself.
        Singleton.get<AchievementManager>().CollectReward(this);
    }

    public AchievementType Type { get { return _type; } }
    public float ValueRequired { get { return _valueRequired; } }

    public float ValueAchieved
    {
        get { return _valueAchieved; }
        set { _valueAchieved = value; }
    }

    public bool Hidden { get { return _hidden; } }
    public string PrereqId { get { return _prereqId; } }

    public bool Achieved
    {
        get { return _achieved; }
        set { _achieved = value; }
    }

    public bool Cumulative
    {
        get { return _cumulative; }
        set { _cumulative = value; }
    }

    public string[] Replacements
    {
        // Returns one value, ValueRequired cut to a whole number, so 2.9 becomes 2 before it is
        // formatted.
        get { return new string[] { IxdaBex.Utils.FormatInt((int)ValueRequired) }; }
    }
}
