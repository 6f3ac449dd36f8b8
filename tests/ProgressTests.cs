// Achievements and rewards, share and invite, saved data and its cloud copy, localisation.
using System.Reflection;
using DRAROVIO.CloudPrefs;
using IxdaBex;
using IxdaBex.Common;
using StandIn;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact starts from Play.Start, so no state carries over between facts; Play.Start(keepData:
/// true) starts again over the same saved data, which is how a restart of the program is checked.
/// </summary>
public class ProgressTests
{
    /// <summary>
    /// Resolved through Singleton on every use, so after a second Play.Start it returns the manager
    /// of the new start, not the one from before.
    /// </summary>
    static AchievementManager Manager => Play.Get<AchievementManager>();
    /// <summary>
    /// First throws when no achievement has the id, so a wrong id fails the fact with an exception
    /// rather than a false assert.
    /// </summary>
    static IAchievement Ach(string id) => Manager.achievements.First(a => a.Id == id);
    const DrarovioCloudPrefs.ValueStore Cloud = DrarovioCloudPrefs.ValueStore.Cloud;

    [Fact]
    public void AchievementsPopUpSurviveARestartAndPayTheirRewardOnce()
    {
        Play.Start();
        Play.Tap("Achievements");
        Assert.Contains("dropdown List (list shown)", Play.Screens);
        Play.Tap("Close");

        var state = BallGameState.instance;
        state.StartGame(false);
        // A distance of 120 is past the "Score 100 points" goal, whose bar shows within a second
        // and is gone five seconds later.
        state.GameDistance = 120;
        Host.RunSeconds(1f);
        Assert.Contains("AchievementBar(Clone)\n  text AchievementName: \"Score 100 points\"", Play.Screens);
        Host.RunSeconds(5f);
        Assert.DoesNotContain("AchievementBar", Play.Screens);
        state.EndGame();
        Host.RunSeconds(2f);
        Assert.Contains("EndGameDialog", Play.Screens);
        // The game ended with the reward still uncollected, so the end dialog marks that rewards
        // are waiting.
        Assert.True(Host.FindByName("RewardsAvailable").activeSelf);

        // Restarting over the same data checks that both the achieved flag and the unclaimed
        // reward are read back.
        Play.Start(keepData: true);
        Assert.True(Ach("points_100").Achieved);
        Assert.True(Manager.IsRewardAvailable);
        int coins = SavedData.TotalCoins;
        Play.Tap("Achievements");
        Play.Tap("Collect points_100");
        Assert.Contains("text RewardName: \"250 coins\"", Play.Screens);
        Play.Tap("Collect");
        // A second "Collect points_100" opens no popup, so the 250 coins are paid exactly once.
        Play.Tap("Collect points_100");
        Assert.DoesNotContain("RewardPopup", Play.Screens);
        Assert.Equal(coins + 250, SavedData.TotalCoins);
        Assert.False(Manager.IsRewardAvailable);
        // One more restart checks that the collected flag is saved as well.
        Play.Start(keepData: true);
        Assert.True(Ach("points_100").RewardCollected);
    }

    [Fact]
    public void RunningTotalsAddUpAndBestValuesOnlyCountTheirOwnEvents()
    {
        Play.Start();
        var state = BallGameState.instance;
        // Coins are a running total across games; the points goal takes a single game's best.
        foreach (int game in new[] { 1, 2 })
        {
            state.StartGame(false);
            state.GameDistance = 60;
            state.GameCoins = 30;
            state.EndGame();
            // Coins add up: 30 after game one is below 50, and 30 + 30 = 60 after game two meets
            // it.
            Assert.Equal(game == 2, Ach("coins_50").Achieved);
        }
        // The running total is stored under the "achievement_val_" key: 2 × 30 = 60.
        Assert.Equal(60f, DrarovioCloudPrefs.GetFloat("achievement_val_coins_50", 0f));
        // Each game reached only 60, so the best-value points goal of 100 is still unmet.
        Assert.False(Ach("points_100").Achieved);
        Manager.OnScoreIncremented(150);               // a running total: not the best-value goal
        Assert.False(Ach("points_100").Achieved);
        Manager.OnScoreRecorded(100);                  // exactly the goal counts
        Assert.True(Ach("points_100").Achieved);

        Manager.OnPlayTimeIncremented(300);
        // 300 shows as a value of 5, that is 300 / 60; adding 330 more makes 630, past the goal of
        // 600.
        Assert.Equal(5f, Ach("playtime_600").ValueAchieved, 3);
        Assert.False(Ach("playtime_600").Achieved);
        Manager.OnPlayTimeIncremented(330);
        Assert.True(Ach("playtime_600").Achieved);

        // Bought balls count up to the ball goal, whose reward is a ball.
        var library = Play.Get<BallGameManager>().ballLibrary;
        // One bought ball gives 1 of the 2 the goal needs; the second meets it.
        SavedData.PurchaseBall(library.Get("ball_earth"));
        Assert.False(Ach("balls_2").Achieved);
        SavedData.PurchaseBall(library.Get("ball_eyeball"));
        Assert.True(Ach("balls_2").Achieved);
        // A frame run is needed before the achievement bar is on screen.
        Host.RunSeconds(1f);
        Assert.Contains("text AchievementName: \"Own 2 balls\"", Play.Screens);
        Play.Tap("Achievements");
        Play.Tap("Collect balls_2");
        Assert.Contains("text RewardName: \"A new ball\"", Play.Screens);
        Assert.False(SavedData.IsBallOwned("ball_lava"));
        Play.Tap("Collect");
        Assert.True(SavedData.IsBallOwned("ball_lava"));
    }

    [Fact]
    public void ShareSendsTheEscapedResultsLinkAndInviteGivesCoinsPerFriend()
    {
        Play.Start();
        SavedData.PlayerName = "Ann & Bo+1";
        Play.Get<SavedData>().SubmitScore(42);
        Play.Tap("Share");
        Assert.EndsWith("/facebook.php?n=Ann+%26+Bo%2B1&s=42&r=" + SavedData.LastRank + "&l=en", StandIn.Social.Network.SharedLinks.Last());
        // Only one score has been submitted, so the rank read back is 1.
        Assert.Equal(1, SavedData.LastRank);
        Assert.Equal(1, Play.Get<SavedData>().TimesSharedToFacebook);
        Assert.True(Ach("share_1").Achieved);
        Assert.Contains("Share your results 1 times", Play.Screens);

        int coins = SavedData.TotalCoins;
        // After the "friends 3" command, Invite pays 50 coins per friend: 3 × 50 = 150, shown on
        // the coins bar through Utils.FormatInt.
        Play.Do("friends 3");
        Play.Tap("Invite");
        Assert.Equal(coins + 3 * 50, SavedData.TotalCoins);
        Assert.Contains("text Coins: \"" + Utils.FormatInt(coins + 150) + "\"", Play.Screens);
    }

    static void OpenDataSync()
    {
        // The dialog is loaded directly rather than by a tap; two seconds let it show the device
        // and cloud values.
        UiManager.LoadDialog<Dialog>("DataSyncDialog");
        Host.RunSeconds(2f);
    }

    [Fact]
    public void DataSyncShowsDeviceAndCloudAndCopiesBothWaysAskingBeforeOverwriting()
    {
        Play.Start();
        var saved = Play.Get<SavedData>();
        SavedData.IncrementCoins(1000);                // 250 first coins + 1000
        SavedData.PurchaseBall(Play.Get<BallGameManager>().ballLibrary.Get("ball_earth"));
        saved.SubmitScore(77);
        OpenDataSync();
        // The cloud store is still empty here, so every cloud value reads 0.
        Assert.Contains("text DeviceCoins: \"1,250\"\n  text DeviceBalls: \"1\"\n  text DeviceBest: \"77\"\n" +
                        "  text CloudCoins: \"0\"\n  text CloudBalls: \"0\"\n  text CloudBest: \"0\"", Play.Screens);

        Play.Tap("To Cloud");                          // an empty cloud is written without asking
        Host.RunSeconds(1f);
        Assert.Contains("text CloudCoins: \"1,250\"\n  text CloudBalls: \"1\"\n  text CloudBest: \"77\"", Play.Screens);
        // Every data key held on the device now has the same string in the cloud store.
        foreach (var key in saved.DataKeys.Where(PlayerPrefs.HasKey))
            Assert.Equal(DrarovioCloudPrefs.GetString(key, null), DrarovioCloudPrefs.GetString(key, null, Cloud));

        // The device now holds 1,000 coins against 1,250 in the cloud; since the cloud is no
        // longer empty, To Cloud asks, and "No" leaves the cloud unchanged.
        SavedData.DecrementCoins(250);
        Play.Tap("To Cloud");
        Assert.Contains("text Message: \"This replaces the data in the cloud", Play.Screens);
        Play.Tap("No");
        Assert.Equal(1250, DrarovioCloudPrefs.GetInt(SavedData.TOTALCOINS_KEY, 0, Cloud));

        Play.Tap("From Cloud");                        // after a sync, replacing the device asks first
        Assert.Contains("text Message: \"This replaces the data on this device", Play.Screens);
        Play.Tap("Yes");
        // "Yes" copies the cloud's 1,250 back; the dialog and the coins bar both refresh, and the
        // last increment is 1,250 − 1,000 = 250.
        Assert.Equal(1250, SavedData.TotalCoins);
        Assert.Contains("text DeviceCoins: \"1,250\"", Play.Screens);
        Assert.Contains("CoinsBar(Clone)\n  text Coins: \"1,250\"", Play.Screens);
        Assert.Equal(250, SavedData.LastCoinsIncrement);
    }

    [Fact]
    public void CloudValuesReplacingLocalOnesRefreshCoinsAndAchievements()
    {
        Play.Start();
        OpenDataSync();
        Play.Tap("From Cloud");                        // no cloud data: nothing to copy
        // Copying from an empty cloud does not count as a sync.
        Assert.False(Play.Get<DrarovioCloudPrefs>().HasSynced);

        // Another device left its data in the cloud; the first copy to this device does not ask.
        DrarovioCloudPrefs.SetInt(SavedData.TOTALCOINS_KEY, 900, Cloud);
        DrarovioCloudPrefs.SetInt("achievement_share_1", 1, Cloud);
        DrarovioCloudPrefs.SetFloat("achievement_val_coins_50", 20f, Cloud);
        var replaced = new List<string>();
        Play.Get<DrarovioCloudPrefs>().OnLocalSetFromRemote.AddListener((k, o, n) => replaced.Add(k + ":" + o + ">" + n));
        Play.Tap("From Cloud");
        // HasSynced was still false, so this first copy to the device shows no prompt.
        Assert.DoesNotContain("PromptDialog", Play.Screens);
        Assert.Contains("totalcoins:>900", replaced);
        Assert.Contains("CoinsBar(Clone)\n  text Coins: \"900\"", Play.Screens);
        // Copied achievement keys refresh the manager: the flag marks share_1 achieved and the
        // value sets coins_50.
        Assert.True(Ach("share_1").Achieved);
        Assert.Equal(20f, Ach("coins_50").ValueAchieved);
        Assert.False(Ach("coins_50").Achieved);
    }

    [Fact]
    public void TheLanguagePreferencePicksTheStringsAndLinkCode()
    {
        Play.Start();
        Play.Tap("Settings");
        // The language is changed through a command while the settings dialog is open, then
        // applied by closing it.
        Play.Do("set Language German");
        Play.Tap("Close");
        var loc = LocalisationManager.get();
        Assert.Equal("de", loc.languageCode());
        // The shipped strings hold English only: German falls back to it, then to the key.
        Assert.Equal("A new ball", loc.GetLocalisedValue("reward_ball"));
        Assert.Equal("no_such_key", loc.GetLocalisedValue("no_such_key"));
        // The private strings table is keyed by language code, then by string key; adding German
        // entries makes later lookups find them.
        var strings = (Dictionary<string, Dictionary<string, string>>)typeof(LocalisationManager)
            .GetField("strings", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loc);
        // "%10" must take the tenth replacement, not the first one followed by "0".
        strings["de"] = new Dictionary<string, string> { { "ach_share", "%1 mal teilen" }, { "many", "%1|%2|%10" } };

        Play.Tap("Share");
        // The language code in the share link follows the preference.
        Assert.EndsWith("&l=de", StandIn.Social.Network.SharedLinks.Last());
        Assert.Contains("text AchievementName: \"1 mal teilen\"", Play.Screens);

        var text = Host.FindByName("AchievementName").GetComponent<LocalisedText>();
        // Ten replacements "a" to "j": "%1|%2|%10" becomes "a|b|j".
        text.Replacements = "abcdefghij".Select(c => c.ToString()).ToArray();
        text.text = "many";
        Assert.Equal("a|b|j", text.GetComponent<TMP_Text>().text);
        // Back in English, setting the text again picks the English string with the single
        // replacement "3".
        Preferences.setPreferenceValue(Preferences.Key.Language, (int)Preferences.Language.English);
        text.Replacements = new[] { "3" };
        text.text = "ach_share";
        Assert.Equal("Share your results 3 times", text.GetComponent<TMP_Text>().text);
    }
}
