// Ball picker, store and in-app purchases, coins counter, ads.
using IxdaBex;
using IxdaBex.Common;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Store = StandIn.Billing.Store;
using Events = StandIn.Analytics.Events;

/// <summary>
/// Every fact starts with 250 seeded coins, which the totals below build on.
/// </summary>
public class StoreTests
{
    /// <summary>
    /// The CoinsBar resource: its instance is the bar object, and its ReferenceCount is how many
    /// holders keep it open.
    /// </summary>
    static UiResourceDef Bar => UiResources.instance.Get("CoinsBar");
    /// <summary>
    /// Read from the screen description, so it is true while any open screen's description contains
    /// "CoinsBar".
    /// </summary>
    static bool BarOpen => Play.Screens.Contains("CoinsBar");

    [Fact]
    public void BallPickerTurnsShowsPricesChoosesAndBuys()
    {
        Play.Start();
        SavedData.IncrementCoins(1000);                       // 250 seeded + 1000
        // Host.Tap is used without Play.Tap's 1.5 seconds, and only four frames run, so the picker
        // is still loading at the next tap.
        Assert.True(Host.Tap("Balls"));
        Host.RunFrames(4);
        Play.Tap("Right");                                    // still loading the balls: ignored
        var picker = Host.FindByName("BallPicker").GetComponent<BallPicker>();
        // Checks that ball i is the only spinning one, sits at local (4, 0.25, 0) within 0.001,
        // turns during a frame, and that the labels show its name and price.
        void Front(int i, string name, string price)
        {
            var spinning = picker.GetComponentsInChildren<Rotator>().Where(r => r.enabled).ToArray();
            Assert.Equal(new[] { picker.GetComponentsInChildren<Rotator>()[i] }, spinning);
            Assert.True((spinning[0].transform.localPosition - new Vector3(4, .25f, 0)).magnitude < 1e-3f);
            var q = spinning[0].transform.localRotation;
            Host.RunFrame();
            Assert.NotEqual(q, spinning[0].transform.localRotation);
            Assert.Contains("BallName: \"" + name + "\"\n  text BallPrice: \"" + price + "\"", Play.Screens);
        }
        Front(0, "Classic", "250");
        Play.Tap("Right");
        // One Right from ball 0 reaches ball 4, and two Lefts from ball 4 reach ball 1.
        Front(4, "Battle Moon", "1,500");
        Play.Tap("Choose");                                   // 1250 coins: too few
        Assert.Equal(1250, SavedData.TotalCoins);
        Assert.False(SavedData.IsBallOwned("ball_deathstar"));
        Assert.False(SavedData.HasBall);
        Play.Tap("Left");
        Play.Tap("Left");
        Front(1, "Earth", "250");
        Play.Tap("Choose");
        // 1,250 − 250 = 1,000; the purchase also counts 1 toward the balls_2 goal.
        Assert.Equal(1000, SavedData.TotalCoins);
        Assert.True(SavedData.IsBallOwned("ball_earth"));
        Assert.Equal("ball_earth", SavedData.CurrentBall);
        Assert.Equal(1, Play.Get<AchievementManager>().achievements.Single(a => a.Id == "balls_2").ValueAchieved);
        Play.Tap("Right");
        Play.Tap("Choose");
        // Classic is not owned at this point, so choosing it costs 250: 1,000 − 250 = 750.
        Assert.Equal(750, SavedData.TotalCoins);
        Assert.Equal("ball_classic", SavedData.CurrentBall);
        Play.Tap("Left");
        Play.Tap("Choose");                                   // owned: chosen for nothing
        Assert.Equal(750, SavedData.TotalCoins);
        Assert.Equal("ball_earth", SavedData.CurrentBall);
        Play.Tap("Close");
        Play.Tap("Balls");                                    // reopens on the current ball
        Front(1, "Earth", "250");
    }

    [Fact]
    public void StoreSendsPurchasesToBillingAndPaidOnesGrantTheirCoins()
    {
        Play.Start();
        Play.Tap("Store");
        Assert.StartsWith("StoreDialog", Play.Screens);
        Assert.Equal("initialize", Store.Asked.Single());
        // Billing is not paid, so the purchase is recorded as an "iap_error" with reason "unpaid"
        // and the coins stay at 250.
        Play.Tap("coins.medium");
        Assert.Equal("purchase:coins.medium", Store.Asked.Last());
        Assert.Contains(Events.Recorded, e => e.name == "iap_error" && (string)e.data["id"] == "coins.medium" && (string)e.data["reason"] == "unpaid");
        Assert.Equal(250, SavedData.TotalCoins);
        Store.Paid = true;
        // Pack values follow from the totals: small 750 − 250 = 500, medium 2,250 − 750 = 1,500,
        // large 6,250 − 2,250 = 4,000.
        foreach (var (pack, coins) in new[] { ("coins.small", 750), ("coins.medium", 2250), ("coins.large", 6250) })
        {
            Play.Tap(pack);
            Assert.Equal(coins, SavedData.TotalCoins);
        }
        Play.Tap("Close");
        Play.Tap("Get Coins");
        var label = Host.FindByName("Label").GetComponent<TMP_Text>();
        Assert.NotEqual(Play.Get<UiManager>().disabledTextMaterial, label.fontSharedMaterial);
        Play.Tap("No Ads");
        Assert.False(SavedData.AdsEnabled);
        // The bonus is 6,750 − 6,250 = 500 coins.
        Assert.Equal(6750, SavedData.TotalCoins);             // the no-ads bonus
        Play.Tap("No Ads");                                   // ads already off: nothing more
        Assert.Equal(6750, SavedData.TotalCoins);
        Play.Tap("Close");
        Play.Tap("Get Coins");
        Assert.Equal(Play.Get<UiManager>().disabledTextMaterial, label.fontSharedMaterial);
        // Four "iap" events: the three paid packs and No Ads; the unpaid attempt was recorded as
        // "iap_error".
        Assert.Equal(4, Events.Recorded.Count(e => e.name == "iap"));
    }

    [Fact]
    public void RestoreSaysNothingWasRestoredAndStopsOnceAdsAreOff()
    {
        Play.Start();
        Play.Tap("Get Coins");
        // Restore is hidden, so it is found by name with the extra true argument and clicked
        // through its onClick.
        var restore = Host.FindByName("Restore", true).GetComponent<Button>();
        restore.onClick.Invoke();                             // the hidden button, as its tap would
        Host.RunSeconds(1.5f);
        Assert.Contains("PromptDialog\n  button Close\n  text Title: \"Restore\"\n  text Message: \"There were no purchases to restore.\"", Play.Screens);
        Play.Tap("OK");
        Store.Paid = true;
        Play.Tap("coins.small");
        restore.onClick.Invoke();                             // found: no prompt
        Host.RunSeconds(1.5f);
        Assert.DoesNotContain("PromptDialog", Play.Screens);
        Play.Tap("No Ads");
        restore.onClick.Invoke();
        Assert.Equal(2, Store.Asked.Count(a => a == "restore"));
    }

    [Fact]
    public void CoinsSeedOnceThenTheBarCountsSoundsAndCloses()
    {
        Play.Start();
        Assert.Equal(250, SavedData.TotalCoins);
        // A second read still gives 250, so reading the total does not seed it again.
        Assert.Equal(250, SavedData.TotalCoins);
        Host.RunSeconds(4f);
        Assert.False(BarOpen);
        var text = Bar.instance.GetComponent<SavedDataWatcher>().numCoins;
        Preferences.setPreferenceValue(Preferences.Key.SfxVolume, 0.4f);
        foreach (var (change, from, to, clip) in new[] { (100, 250, 350, "money_in"), (-300, 350, 50, "money_out") })
        {
            int sounds = Host.Sounds.Count;
            if (change > 0) SavedData.IncrementCoins(change); else SavedData.DecrementCoins(-change);
            var shown = new List<int>();
            // 70 frames are enough for the bar to count all the way to the new total.
            for (int i = 0; i < 70; i++) { Host.RunFrame(); shown.Add(int.Parse(text.text)); }
            Assert.True(BarOpen);
            Assert.Equal(to, shown.Last());
            // Sorting by v × sign(change) leaves the list unchanged only if the shown values rise
            // for a gain and fall for a loss.
            Assert.Equal(shown.OrderBy(v => v * Math.Sign(change)), shown);
            // At least one value between the old and new totals shows that the bar counts rather
            // than jumping.
            Assert.Contains(shown, v => v != from && v != to);
            var sound = Host.Sounds.Skip(sounds).Single(x => x.Clip.name.StartsWith("money"));
            Assert.Equal(clip, sound.Clip.name);
            Assert.Equal(0.4f, sound.VolumeScale, 3);
            Host.RunSeconds(3f);
            Assert.False(BarOpen);
        }
        Play.Start(keepData: true);                                            // seeded once: the spent balance stays
        Assert.Equal(50, SavedData.TotalCoins);
    }

    /// <summary>
    /// One real game, left from the pause menu; each counts as an ad trigger.
    /// </summary>
    static void Game()
    {
        Play.Tap("Play");
        Play.Tap("Pause");
        Play.Tap("Menu");
    }

    [Fact]
    public void AdsArePacedAfterRealGamesHoldTheCoinsBarAndStopOnceAdsAreOff()
    {
        Play.Start();
        Play.Tap("Balls");
        Play.Tap("Choose");
        Play.Tap("Close");
        Host.RunSeconds(3f);
        int held = -1;
        // Records how many holders keep the coins bar open at the moment the ad starts.
        Play.Get<AdManager>().onBeforeAdStart.AddListener(() => held = Bar.ReferenceCount);
        for (int i = 0; i < 3; i++) Game();                  // three triggers, within a minute
        Assert.True(Time.time < 60, "t=" + Time.time);
        Assert.Equal(0, Host.AdsShown);
        Host.RunSeconds(61f - Time.time);                     // past a minute, no trigger
        Assert.Equal(0, Host.AdsShown);
        // The fourth game comes after three triggers and past a minute, so the first ad plays.
        Game();
        Assert.Equal(1, Host.AdsShown);
        Assert.Equal(1, held);                                // held while the ad plays
        Assert.Equal(0, Bar.ReferenceCount);                  // released when it ends
        Host.RunSeconds(3f);
        Assert.False(BarOpen);
        Host.RunSeconds(70f);
        // The triggers counted before the first ad no longer count, so one game is too few.
        Game();                                               // time enough, too few triggers
        Assert.Equal(1, Host.AdsShown);
        Play.Get<BallGameUI>().showAd();                      // shown whenever asked
        Assert.Equal(2, Host.AdsShown);
        Store.Paid = true;
        Play.Tap("Get Coins");
        // Paid No Ads turns ads off; after that, neither four paced games nor a direct showAd
        // shows one.
        Play.Tap("No Ads");
        Play.Tap("Close");
        Host.RunSeconds(70f);
        for (int i = 0; i < 4; i++) Game();
        Play.Get<BallGameUI>().showAd();
        Assert.Equal(2, Host.AdsShown);
    }

    [Fact]
    public void SceneLoadAdsNeedThreeLoadsAndAMinute()
    {
        Play.Start();                                         // fresh statics
        // Play.Start reset the statics; this second reset clears the engine again, so only the
        // scene registered below runs.
        Host.Reset(true);
        Host.RegisterScene("Level", () =>
        {
            // A minimal scene with a main camera and a SceneUtil, which loadScene(0) loads again
            // each time.
            var cam = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener));
            cam.tag = "MainCamera";
            new GameObject("SceneUtil", typeof(SceneUtil));
        });
        Host.LoadFirstScene();
        Host.RunFrame();
        var shownAt = new List<int>();
        for (int load = 1; load <= 9; load++)
        {
            int ads = Host.AdsShown;
            SceneUtil.instance.loadScene(0);
            // Loads 1 to 4 come about 0, 25, 50 and 75 seconds in; loads 5 to 9 come 2 seconds
            // apart.
            Host.RunSeconds(load < 5 ? 25f : 2f);
            if (Host.AdsShown > ads) shownAt.Add(load);
        }
        // Load 4 (three loads counted, past a minute); after it, loads 5-9 come within a minute.
        Assert.Equal(new[] { 4 }, shownAt);
        // After another minute, loads 5 to 9 have been counted, so this load shows the second ad.
        Host.RunSeconds(60f);
        SceneUtil.instance.loadScene(0);
        Host.RunSeconds(2f);
        Assert.Equal(2, Host.AdsShown);
    }
}
