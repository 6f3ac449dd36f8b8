/*
 * Keeps the player's persistent progress as keyed values in DrarovioCloudPrefs: scores, coins,
 * owned balls, achievements, share count and ad setting. Static properties read and write these
 * values directly. The singleton instance raises events, forwards scores to HighScore and stores
 * the resulting rank, loads achievement state at Start, and reacts to values pulled from the
 * cloud. Coin increments and decrements record the change before raising OnCoinsUpdated, so
 * listeners can animate from the old total. DataKeys enumerates the keys, expanding the prefixes
 * for each library ball and each achievement.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using DRAROVIO.CloudPrefs;

namespace IxdaBex{

  [RequireComponent(typeof(Singleton))]
  public class SavedData : MonoBehaviour
  {
    #region Persisted Values

    public static readonly string HIGHSCORE_KEY = "highscore";
    public static readonly string TOTALCOINS_KEY = "totalcoins";
    public static readonly string LASTSCORE_KEY = "lastscore";
    public static readonly string BESTSCORE_KEY = "bestscore";
    public static readonly string LASTRANK_KEY = "lastrank";
    public static readonly string PLAYTIME_KEY = "playtime";
    public static readonly string CURRENTBALL_KEY = "currentball";
    public static readonly string PLAYERNAME_KEY = "playername";
    /// <summary>
    /// Prefix keys are completed with a ball key or achievement id. "achievement_" is also the
    /// start of the value and reward prefixes, which OnLocalSetFromRemote relies on when it matches
    /// all three kinds with StartsWith.
    /// </summary>
    public static readonly string OWNEDBALL_KEY = "ownedBall_";
    public static readonly string GAMESPLAYED_KEY = "gamesplayed";
    public static readonly string ACHIEVEMENT_KEY = "achievement_";
    public static readonly string ACHIEVEMENT_VALUE_KEY = "achievement_val_";
    public static readonly string ACHIEVEMENT_REWARD_KEY = "achievement_reward_";
    public static readonly string SHARED_KEY = "shared";
    public static readonly string ADS_ENABLED_KEY = "ads_enabled";
    

    /// <summary>
    /// Static event raised after every coin change. Listeners read LastCoinsIncrement to work out
    /// the previous total.
    /// </summary>
    public static UnityEvent OnCoinsUpdated = new UnityEvent();

    /// <summary>
    /// Ensures the initial-coins grant in TotalCoins runs at most once per process.
    /// </summary>
    private static bool _coinsSet = false;




    #endregion Persisted Values

    #region Events

    [System.Serializable]
    public class IntEvent : UnityEvent<int> { }

    public Ball.BallEvent OnBallPurchased = new Ball.BallEvent();
    public IntEvent OnFacebookShare = new IntEvent();

    #endregion Events




    public static SavedData Inst {
      get { return Singleton.get<SavedData>(); }
    }

    public static int HighScore { 
      get {
        return DrarovioCloudPrefs.GetInt(HIGHSCORE_KEY, 0);
      } 
    }

    public static int LastScore
    {
      get
      {
        return DrarovioCloudPrefs.GetInt(LASTSCORE_KEY, 0);
      }
    }

    public static int BestScore
    {
      get
      {
        return DrarovioCloudPrefs.GetInt(BESTSCORE_KEY, 0);
      }
    }

    public static int LastRank
    {
      get
      {
        return DrarovioCloudPrefs.GetInt(LASTRANK_KEY, 0);
      }
    }

    public static int TotalCoins { 
      get {
        // An empty stored string means the key was never written. The first read then writes 0 and
        // grants the remote "coins-initial" amount. The flag is set first because IncrementCoins
        // reads TotalCoins again, and that nested read must not re-enter this branch.
        if (!_coinsSet && string.Empty == DrarovioCloudPrefs.GetString(TOTALCOINS_KEY, string.Empty)) {
          _coinsSet = true;
          DrarovioCloudPrefs.SetInt(TOTALCOINS_KEY, 0);
          IncrementCoins(RemoteSettings.GetInt("coins-initial"));
        }
        return DrarovioCloudPrefs.GetInt(TOTALCOINS_KEY, 0);
      } 
    }

    public static int PlayTimeSeconds {
      get {
        return DrarovioCloudPrefs.GetInt(PLAYTIME_KEY, 0);
      }
    }

    public static int GamePlayed {
      get {
        return DrarovioCloudPrefs.GetInt(GAMESPLAYED_KEY, 0);
      }
    }

    public static bool HasBall
    {
      get { return CurrentBall != string.Empty; }
    }

    public static string CurrentBall {
      get {
        return DrarovioCloudPrefs.GetString(CURRENTBALL_KEY, string.Empty);      
      }
      set {
        DrarovioCloudPrefs.SetString(CURRENTBALL_KEY, value);
        // Every assignment is also recorded as an analytics event.
        AnalyticsManager.get().RecordUserEvent("changeBall", new Dictionary<string, object> { { "id", value } });
      }
    }

    public static string PlayerName {
      get {
        return DrarovioCloudPrefs.GetString(PLAYERNAME_KEY, string.Empty);
      }
      set {
        DrarovioCloudPrefs.SetString(PLAYERNAME_KEY, value);             
      }
    }

    /// <summary>
    /// Stores the last score, raises the best and high scores only when exceeded, and counts one
    /// more game played.
    /// </summary>
    public void SubmitScore(int value) {
      DrarovioCloudPrefs.SetInt(LASTSCORE_KEY, value);
      if (value > BestScore) {
        DrarovioCloudPrefs.SetInt(BESTSCORE_KEY, value);
      }
      DrarovioCloudPrefs.SetInt(GAMESPLAYED_KEY, GamePlayed + 1);
      if (value > HighScore) {        
        DrarovioCloudPrefs.SetInt(HIGHSCORE_KEY, value);             
      }

      var highScore = Singleton.get<Common.HighScore>();
      if (highScore) {
        // The rank HighScore already holds is saved before submission. Removing the listener
        // before adding it keeps exactly one subscription across repeated games.
        OnRankChanged(highScore.LastRank);
        highScore.OnRankingChanged.RemoveListener(OnRankChanged);
        highScore.OnRankingChanged.AddListener(OnRankChanged);

        // The new rank, once known, arrives through OnRankChanged and is stored under
        // LASTRANK_KEY.
        highScore.SubmitScore(value);
      }
    }

    public static bool IsBallOwned(string ballKey) {
      // Ownership is marked by storing the ball's own key under its owned key, as PurchaseBall
      // does.
      return DrarovioCloudPrefs.GetString(OwnedBallKey(ballKey), string.Empty) == ballKey;
    }

    public static void PurchaseBall(Ball ball) {
      DrarovioCloudPrefs.SetString(OwnedBallKey(ball.ballKey), ball.ballKey);
      Inst.OnBallPurchased.Invoke(ball);
      AnalyticsManager.get().RecordUserEvent("ballPurchse", new Dictionary<string, object> { { "id", ball.ballKey}, { "price", ball.PriceCoins } });
    }

    public static string OwnedBallKey(string ballKey)
    {
      return OWNEDBALL_KEY + ballKey;
    }

    /// <summary>
    /// Set before OnCoinsUpdated fires so listeners can read the size and kind of the latest
    /// change.
    /// </summary>
    public static bool LastCoinsSilent { get; private set; }
    public static int LastCoinsIncrement { get; private set; }

    public static void IncrementCoins(int numCoins, bool silent = false) {
      LastCoinsIncrement = numCoins;
      LastCoinsSilent = silent;
      // Reading TotalCoins here means the very first change also triggers the initial grant. With
      // 50 stored, IncrementCoins(25) stores 75 and records 25.
      DrarovioCloudPrefs.SetInt(TOTALCOINS_KEY, TotalCoins + numCoins);
      OnCoinsUpdated.Invoke();
      }

    /// <summary>
    /// Unlike IncrementCoins, this defaults to silent, and it records the change as negative.
    /// </summary>
    public static void DecrementCoins(int numCoins, bool silent = true)
    {
      LastCoinsIncrement = -numCoins;
      LastCoinsSilent = silent;
      DrarovioCloudPrefs.SetInt(TOTALCOINS_KEY, TotalCoins - numCoins);
      OnCoinsUpdated.Invoke();
    }

    public void IncrementPlayTime(float seconds) {
      // Fractional seconds are truncated on each call, so 2.9 adds 2.
      DrarovioCloudPrefs.SetInt(PLAYTIME_KEY, PlayTimeSeconds + (int)seconds);
    }

    public bool IsAchieved(IAchievement achievement) {
      return DrarovioCloudPrefs.GetInt(AchievementKey(achievement), 0) != 0;
    }

    public float ValueAchieved(IAchievement achievement)
    {      
      return DrarovioCloudPrefs.GetFloat(AchievementValueKey(achievement), 0);
    }

    /// <summary>
    /// Flags are only ever set to 1 here, never cleared. The running value is stored only for
    /// cumulative achievements.
    /// </summary>
    public void OnAchievement(IAchievement achievement) {
      if (achievement.Achieved) {
        AnalyticsManager.get().RecordUserEvent("achievement", new Dictionary<string, object> { { "id", achievement.Id } });
        DrarovioCloudPrefs.SetInt(AchievementKey(achievement), 1);
      }

      if (achievement.Cumulative) {
        DrarovioCloudPrefs.SetFloat(AchievementValueKey(achievement), achievement.ValueAchieved);
      }
    }

    public bool IsRewardCollected(IAchievement achievement) {
      return DrarovioCloudPrefs.GetInt(AchievementRewardKey(achievement), 0) != 0;
    }

    public void OnRewardCollected(IAchievement achievement)
    {
      if (achievement.RewardCollected) {
        AnalyticsManager.get().RecordUserEvent("rewardCollected", new Dictionary<string, object> { { "id", achievement.Id } });
        DrarovioCloudPrefs.SetInt(AchievementRewardKey(achievement), 1);
      }      
    }

    string AchievementKey(IAchievement achievement)
    {
      return ACHIEVEMENT_KEY + achievement.Id;
    }

    string AchievementValueKey(IAchievement achievement)
    {
      return ACHIEVEMENT_VALUE_KEY + achievement.Id;
    }

    string AchievementRewardKey(IAchievement achievement)
    {
      return ACHIEVEMENT_REWARD_KEY + achievement.Id;
    }

    public int TimesSharedToFacebook {
      get {
        return DrarovioCloudPrefs.GetInt(SHARED_KEY, 0);
      }
      private set {
        DrarovioCloudPrefs.SetInt(SHARED_KEY, value);
      }
    }

    public void SharedResultsToFacebook() {
      AnalyticsManager.get().RecordUserEvent("shareResultsCompleted");
      // The pre-increment writes the new count back through the private setter and passes it on: a
      // stored 2 becomes 3, and listeners receive 3.
      OnFacebookShare.Invoke(++TimesSharedToFacebook);      
    }

    public void SharedInviteToFacebook(int numShares) {
      AnalyticsManager.get().RecordUserEvent("inviteCompleted", new Dictionary<string, object> { { "numRecipients", numShares } });
      // Reward scales with recipients: the remote "coins-per-invite" amount times numShares.
      IncrementCoins(RemoteSettings.GetInt("coins-per-invite") * numShares);
    }

    /// <summary>
    /// Copies stored achievement state into the AchievementManager on this same object, if there is
    /// one.
    /// </summary>
    void Start() {
      var achievementManager = GetComponent<AchievementManager>();
      if (achievementManager) {
        foreach (var achievement in achievementManager.achievements) {
          achievement.ValueAchieved = ValueAchieved(achievement);
          achievement.Achieved = IsAchieved(achievement);
          achievement.RewardCollected = IsRewardCollected(achievement);
        }
      }
    }

    void OnRankChanged(int newRank)
    {      
      DrarovioCloudPrefs.SetInt(LASTRANK_KEY, newRank);
    }

    /// <summary>
    /// Instance wrappers around the static IncrementCoins.
    /// </summary>
    public void IncCoinsByKey(string remoteSettingKey) {
      IncrementCoins(RemoteSettings.GetInt(remoteSettingKey));
    }

    public void IncCoins(int coins) {
      IncrementCoins(coins);
    }

    public void OnIapProcessed(string iapKey) {
      // Coin pack ids map to remote-setting names, so "coins.small" reads "coins-iap-small".
      var remoteSettingsKey = iapKey.Replace("coins.", "coins-iap-");
      if (iapKey == "remove.ads") {
        // Remove-ads grants its bonus only while ads are still on. If they are already off, the
        // method returns without coins, prompt or analytics.
        if (AdsEnabled) {
          remoteSettingsKey = "coins-no-ads-bonus";
          AdsEnabled = false;
        }
        else {
          return;
        }
      }

      var bonusCoins = RemoteSettings.GetInt(remoteSettingsKey);
      IncrementCoins(bonusCoins);
      if (BallGameUI.CloudSyncSupported) {
        PromptPanel.Open("Backup", "backup_data_prompt", PromptPanel.Buttons.YesNoButtons, OpenDataSync, null);
      }
      AnalyticsManager.get().RecordUserEvent("iap", new Dictionary<string, object> { { "id", iapKey } });
    }

    public void OnIapFailed(string iapKey, string reason) {
      AnalyticsManager.get().RecordUserEvent("iap_error", new Dictionary<string, object> { { "id", iapKey }, { "reason", reason } });
    }

    void OpenDataSync() {
      Singleton.get<BallGameUI>().openDataSync();
    }

    /// <summary>
    /// Called with the raw strings a cloud pull replaces. Unparsable text counts as 0, so "120" to
    /// "200" reports an increment of 80, marked not silent.
    /// </summary>
    public void OnLocalSetFromRemote(string key, string oldValue, string newValue) {
      if (key == TOTALCOINS_KEY) {
        int oldInt = 0;
        int newInt = 0;
        Int32.TryParse(oldValue, out oldInt);
        Int32.TryParse(newValue, out newInt);
        LastCoinsIncrement = newInt - oldInt;
        LastCoinsSilent = false;
        OnCoinsUpdated.Invoke();
      }
      else if (key.StartsWith(ACHIEVEMENT_KEY)) {
        foreach (var achievement in Singleton.get<AchievementManager>().achievements) {
          // The achievement's id only has to appear somewhere in the changed key; the state is
          // then reloaded from storage rather than taken from newValue.
          if (key.Contains(achievement.Id)) {
            achievement.ValueAchieved = ValueAchieved(achievement);
            achievement.Achieved = IsAchieved(achievement);
            achievement.RewardCollected = IsRewardCollected(achievement);
          }
        }
      }
    }

    public static bool AdsEnabled {
      get {
        // A stored 5422 means ads are off. Any other value, including the default 1, means ads are
        // on.
        return DrarovioCloudPrefs.GetInt(ADS_ENABLED_KEY, 1) != 5422;
      }
      private set {
        DrarovioCloudPrefs.SetInt(ADS_ENABLED_KEY, value ? 1 : 5422);
      }
    }

    /// <summary>
    /// This is a lazy iterator: the ball library and achievement singletons are resolved only when
    /// enumeration reaches them.
    /// </summary>
    public IEnumerable<string> DataKeys {
      get { 
        yield return HIGHSCORE_KEY;
        yield return TOTALCOINS_KEY;
        yield return LASTSCORE_KEY;
        yield return BESTSCORE_KEY;
        yield return LASTRANK_KEY;
        yield return PLAYTIME_KEY; 
        yield return CURRENTBALL_KEY; 
        yield return PLAYERNAME_KEY;
        yield return GAMESPLAYED_KEY;
        yield return SHARED_KEY;
        yield return ADS_ENABLED_KEY;

        foreach (var ballKey in Singleton.get<BallGameManager>().ballLibrary.BallKeys) {
          yield return OwnedBallKey(ballKey);
        }

        foreach (var ach in Singleton.get<AchievementManager>().achievements) {
          yield return AchievementKey(ach);
          yield return AchievementValueKey(ach);
          yield return AchievementRewardKey(ach);
        }
      }
    }
  }
}
