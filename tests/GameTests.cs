// Play, the track, steering by drag, pickups, obstacles and hits, the end of a game.
// The stand-in has no contacts: the tests hold the ball on the track and deliver triggers and
// collisions as the physics engine would, with the example's roll, touch and hit lines.
using IxdaBex;
using IxdaBex.Common;
using StandIn;
using TMPro;
using UnityEngine;
using Xunit;

public class GameTests
{
    static BallGamePlayer Player => BallGamePlayer.inst;
    static Rigidbody Body => BallGamePlayer.inst.RigidBody;
    static LevelBuilder Track => Host.FindByName("LevelBuilder").GetComponent<LevelBuilder>();
    /// <summary>
    /// Sorted by x, so an index follows the track from its start.
    /// </summary>
    static LevelPanel[] Panels => Track.GetComponentsInChildren<LevelPanel>().OrderBy(p => p.transform.position.x).ToArray();
    /// <summary>
    /// Returns null when no object of that name is found, which lets a loop wait for a text to
    /// appear.
    /// </summary>
    static string Text(string name) => Host.FindByName(name)?.GetComponent<TMP_Text>().text;

    /// <summary>Starts a real game with the given ball owned, as the picker leaves it.</summary>
    static void StartGame(string ball = "ball_classic")
    {
        Play.Start();
        SavedData.CurrentBall = ball;
        Play.Tap("Play");
    }

    /// <summary>The active T of that name nearest to the ball, which touch meets; rolls until it lies at least that far ahead.</summary>
    static T Nearest<T>(string name, float ahead = 0f) where T : Component
    {
        // At most 40 rolls of 0.5; after that, the missing pickup or obstacle fails the test.
        for (int i = 0; i < 40; i++)
        {
            // Pooled copies carry the prefab name plus "(Clone)", and the closest one to the body
            // wins.
            var found = Track.GetComponentsInChildren<T>().Where(c => c.name == name + "(Clone)")
                .OrderBy(c => (c.transform.position - Body.position).sqrMagnitude).FirstOrDefault();
            // The Unity bool conversion covers both null and destroyed components.
            if (found && found.transform.position.x - Body.position.x >= ahead) return found;
            Play.Do("roll 0.5");
        }
        throw new Xunit.Sdk.XunitException("no " + name + " on the track");
    }

    static void Drag(Vector3 world, float dx)
    {
        // World point to viewport, then to pixels, so the drag starts on the object and moves dx
        // pixels sideways.
        var v = Camera.main.WorldToViewportPoint(world);
        float x = v.x * Screen.width, y = v.y * Screen.height;
        Program.Drag(new Vector2(x, y), new Vector2(x + dx, y));   // as the example's "drag" line
    }

    [Fact]
    public void PlayOpensTheStoreWithoutABallAndWithOneCountsDownReleasesAndFollows()
    {
        Play.Start();
        Play.Tap("Play");
        // With no ball owned, Play opens the store and the title stays in demo mode.
        Assert.StartsWith("StoreDialog", Play.Screens);
        Assert.True(BallGameState.instance.DemoMode);
        Play.Tap("Close");

        var ads = Singleton.get<AdManager>();
        // One trigger is enough and no delay is needed, so starting this game must show exactly
        // one ad.
        ads.minTriggersPerAd = 1;
        ads.minTimeBetweenAds = 0f;
        SavedData.CurrentBall = "ball_classic";
        Assert.True(Host.Tap("Play"));
        var shown = new List<string>();
        var help = Player.helpScreen;
        bool helped = false;
        for (int i = 0; i < 5 * Host.FrameRate; i++)
        {
            Host.RunFrame();
            var t = Text("CountdownText");
            // Records each change of the countdown text once, so the four entries are 3, 2, 1 and
            // the go message.
            if (!string.IsNullOrEmpty(t) && (shown.Count == 0 || shown[^1] != t)) shown.Add(t);
            helped |= help && help.activeInHierarchy;
        }
        Assert.False(BallGameState.instance.DemoMode);
        Assert.Equal(new[] { "3", "2", "1" }, shown.Take(3));
        Assert.Equal(4, shown.Count);
        Assert.DoesNotContain("go_", shown[3]);                 // a localised go message
        Assert.Equal("", Text("CountdownText"));                 // cleared after the go
        // The claw fully open and the body no longer kinematic mean the ball has been released.
        Assert.Equal(1f, Player.theClaw.openPct);
        Assert.False(Body.isKinematic);
        Assert.True(helped);                                     // high score still under 20
        Assert.False(help);                                      // the hint played once and removed itself
        Assert.Equal(1, Host.AdsShown);
        Assert.StartsWith("GameUI", Play.Screens);

        Play.Do("roll 4");
        Assert.False(Player.theClaw.gameObject.activeSelf);
        // The camera leads the ball by at least minCameraDistance, within 0.01.
        Assert.True(Camera.main.transform.position.x >= Body.position.x + Player.minCameraDistance - 0.01f);
        // GameDistance follows (int)(x / 3 - 5) or lags it by one. Example: at x 30 the formula
        // gives 5, so the distance must be 4 or 5.
        Assert.InRange((int)(Body.position.x / 3f - 5f) - BallGameState.instance.GameDistance, 0, 1);
    }

    [Fact]
    public void TrackIsBuiltFromItsPanelsAndLibrariesRecycledAndJoined()
    {
        Play.Start();
        foreach (var line in new[] { "Balls", "Choose", "Close", "Play" }) Play.Do(line);   // the README's example line
        var panels = Panels;
        // The track always holds 20 panels; the first three are the start panels.
        Assert.Equal(20, panels.Length);
        Assert.Equal(new[] { "Start1(Clone)", "Start2(Clone)", "Empty(Clone)" }, panels.Take(3).Select(p => p.name));
        var tex = (Texture2D)panels[0].GetComponent<MeshRenderer>().sharedMaterial.mainTexture;
        Assert.Equal(32, tex.width);
        Assert.Equal(new Color(95 / 255f, 84 / 255f, 73 / 255f), tex.GetPixel(1, 2));
        for (int i = 0; i < panels.Length; i++)
        {
            var p = panels[i];
            // Panels sit 3.04 apart from x 0, so panel 5 is at 15.2.
            Assert.Equal(i * 3.04f, p.transform.position.x, 3);
            // Every uv of panel i points at the centre of cell (i % 8, i / 8) in an 8 by 8 grid.
            // Example: panel 10 uses cell (2, 1), so (0.3125, 0.1875).
            Assert.All(p.GetComponent<MeshFilter>().mesh.uv, uv => Assert.Equal(new Vector2((i % 8 + 0.5f) / 8, (i / 8 + 0.5f) / 8), uv));
            // From index 2 the even panels are empty, and from index 3 each odd panel carries one
            // obstacle from the library.
            if (i >= 2 && i % 2 == 0) Assert.Equal("Empty(Clone)", p.name);
            if (i >= 3 && i % 2 == 1)
            {
                var obstacle = Assert.Single(p.GetComponentsInChildren<Obstacle>());
                Assert.Contains(obstacle.GetComponent<Poolable>().Master, Track.obstacleLibrary.obstacles.Select(o => o.GetComponent<Poolable>()));
                foreach (var pickup in p.GetComponentsInChildren<Pickup>())
                    Assert.Contains(-pickup.transform.localPosition.x, p.gapPositions);
            }
        }
        Assert.Contains(panels.Skip(3), p => p.GetComponentInChildren<Pickup>());

        var firstEmpty = panels[2];
        foreach (var line in new[] { "wait 4", "roll 12", "touch Coin", "touch Gem", "hit 40" }) Play.Do(line);
        // After the panel is recycled from behind the ball, it is handed out again further along
        // the track.
        Assert.True(firstEmpty.gameObject.activeSelf && firstEmpty.transform.position.x > 40f);   // reused from its pool
        Play.Do("roll 6 20");
        panels = Panels;
        Assert.Equal(20, panels.Length);
        Assert.DoesNotContain(panels, p => p.name.StartsWith("Start"));
        var joiner = panels.First(p => p.name == "Joiner(Clone)");
        int k = Array.IndexOf(panels, joiner);
        // A joiner falls on a track index divisible by 4, and the panels on either side of it are
        // connected to each other.
        Assert.Equal(0, (int)Math.Round(joiner.transform.position.x / 3.04f) % 4);
        Assert.Same(panels[k + 1], panels[k - 1].ConnectedPanel);
        Assert.Same(panels[k - 1], panels[k + 1].ConnectedPanel);

        var blank = panels.First(p => p.isBlank && p.panelAbove && p.panelAbove.transform.position.z != 0f);
        float turn = blank.GetComponentInChildren<LevelPanelGear>().transform.localRotation.eulerAngles.y;
        // The gear under a blank panel turns to match the z of the panel above, wrapped into
        // 0..360. Example: z -30 gives 330.
        Assert.Equal(Mathf.Repeat(blank.panelAbove.transform.position.z, 360f), turn, 2);

        Play.Do("wait 10");
        Assert.Contains("text Bonus: \"10\"\n  text Coins: \"1\"", Play.Screens);     // met past the start panels

        Track.panelPrefabs.RemoveRange(1, 2);                    // one random panel
        Play.Tap("Retry");
        Assert.Equal(20, Panels.Length);
        // With one random panel left, every non-blank panel that is not a joiner after the start
        // panels is a copy of it.
        Assert.All(Panels.Skip(3).Where(p => !p.isBlank && p.name != "Joiner(Clone)"), p => Assert.Equal("PanelA(Clone)", p.name));
        // Empty libraries hand out null instead of an object.
        Assert.Null(Host.MakeAsset<ObstacleLibrary>(l => l.obstacles = new Obstacle[0]).GetObstacle(null, Vector3.zero, Obstacle.Type.Large, 0));
        Assert.Null(Host.MakeAsset<PickupLibrary>(l => l.pickups = new Pickup[0]).GetPickup(null, Vector3.zero, 0));
    }

    [Fact]
    public void DraggingAPanelSlidesItAndItsPartnerButNotInADemoOrWhilePaused()
    {
        Play.Start();
        // A panel near the middle of the view; in demo mode a drag must not move it.
        var demoPanel = Panels.First(p => !p.isBlank && Camera.main.WorldToViewportPoint(p.transform.position).y is > 0.2f and < 0.8f);
        Drag(demoPanel.transform.position, 200);
        Assert.Equal(Vector3.zero, demoPanel.GetComponent<Rigidbody>().velocity);

        SavedData.CurrentBall = "ball_classic";
        Play.Tap("Play");
        Play.Do("roll 10 20");
        var cam = Camera.main;
        bool InView(LevelPanel p) => cam.WorldToViewportPoint(p.transform.position).y is > 0.15f and < 0.85f;
        var pair = Panels.First(p => p.isConnected && InView(p));
        float z = pair.transform.position.z;
        Drag(pair.transform.position, 200);
        var v = pair.GetComponent<Rigidbody>().velocity;
        Assert.True(v.z < -0.5f && v.x == 0f);                   // screen right is world -z: it follows the finger
        Assert.True(pair.transform.position.z < z);
        // The partner slides the opposite way at the same speed.
        Assert.Equal(-v, pair.ConnectedPanel.GetComponent<Rigidbody>().velocity);

        static bool Still(LevelPanel p) => p.GetComponent<Rigidbody>().velocity == Vector3.zero;
        LevelPanel blank = null;
        // Each pass rolls on a little until a blank panel is in view and both its neighbours are
        // still.
        for (int i = 0; i < 60 && !blank; i++, Play.Do("roll 0.1 20"))
            blank = Panels.FirstOrDefault(p => p.isBlank && InView(p) && Still(p.panelAbove) && Still(p.panelBelow));
        // Dragging left on the left half of the blank panel moves the panel above it towards +z;
        // the blank panel itself never moves.
        Drag(blank.transform.position - new Vector3(0.5f, 0f, 0f), -100);
        Assert.True(blank.panelAbove.GetComponent<Rigidbody>().velocity.z > 0.5f);
        Assert.Equal(Vector3.zero, blank.GetComponent<Rigidbody>().velocity);
        Drag(blank.transform.position + new Vector3(0.5f, 0f, 0f), -100);
        Assert.True(blank.panelBelow.GetComponent<Rigidbody>().velocity.z > 0.5f);
        // Stopped again so that the next check sees only the new drag.
        blank.panelBelow.GetComponent<Rigidbody>().velocity = Vector3.zero;
        blank.panelAbove = null;                                 // nothing above: its side drags the panel below
        Drag(blank.transform.position - new Vector3(0.5f, 0f, 0f), -100);
        Assert.True(blank.panelBelow.GetComponent<Rigidbody>().velocity.z > 0.5f);

        Play.Tap("Pause");
        // While paused, a drag leaves even a resting panel still.
        var still = Panels.First(p => !p.isBlank && InView(p) && Still(p));
        Drag(still.transform.position, 200);
        Assert.Equal(Vector3.zero, still.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void NoHelpScreenOnceTheHighScoreIs20()
    {
        Play.Start();
        SavedData.Inst.SubmitScore(20);
        SavedData.CurrentBall = "ball_classic";
        Play.Tap("Play");
        Host.RunSeconds(3f);
        Assert.False(Body.isKinematic);
        // With a high score of 20, the ball is released as usual, but the hint never shows.
        Assert.False(Player.helpScreen.activeSelf);
    }

    [Fact]
    public void ABucketRecycledWhileTippingTipsAgainWhenHandedOutAgain()
    {
        StartGame();
        Play.Do("roll 3");
        // At least 8 ahead, so the bucket can be touched and then watched while it tips.
        var bucket = Nearest<BucketObstacle>("Bucket", 8f);
        Play.Do("touch Bucket");
        while (bucket.gameObject.activeInHierarchy) Play.Do("roll 0.5");          // recycled mid-tip
        // Rolls on until the same object has come back from the pool, lies at least 1 ahead and is
        // the nearest bucket, so the touch meets it.
        while (!bucket.gameObject.activeInHierarchy || bucket.transform.position.x < Body.position.x + 1f
               || Track.GetComponentsInChildren<BucketObstacle>().MinBy(b => (b.transform.position - Body.position).sqrMagnitude) != bucket)
            Play.Do("roll 0.2");                                                 // handed out again, the next one on the way
        Play.Do("touch Bucket");
        Play.Do("roll 1.5 4");
        // A full 180 degree tip again shows that reuse restarts the tipping.
        Assert.Equal(180f, bucket.transform.localRotation.eulerAngles.y, 1);
    }

    /// <summary>
    /// Collects the forces sent to the ball through BallCollision messages.
    /// </summary>
    class Hits : MonoBehaviour { public List<float> forces = new(); void BallCollision(float f) => forces.Add(f); }

    [Fact]
    public void PickupsObstaclesAndHitsAsThePhysicsEngineReportsThem()
    {
        StartGame("ball_earth");                                  // mass 1.5
        Play.Do("roll 3");
        var state = BallGameState.instance;

        var coin = Nearest<Pickup>("Coin");
        Play.Do("touch Coin");
        Assert.Equal(1, state.GameCoins);
        // The pickup plays its own sound.
        Assert.Contains(Host.Sounds, s => s.Clip == coin.PickupSound);
        Play.Do("roll 1");
        Assert.False(coin.gameObject.activeSelf);                // collected: it flew off the track

        var bonus = Nearest<BonusPickup>("Bonus");
        Play.Do("touch Bonus");
        Assert.Equal(25, state.GameBonusPoints);
        // Points are distance plus bonus, so the 25 bonus adds 25.
        Assert.Equal(state.GameDistance + 25, state.GamePoints);
        // The only root with a PickupSignal is the label raised by this bonus.
        var signal = Host.AllRoots().Select(r => r.GetComponent<PickupSignal>()).Single(s => s);
        var label = signal.GetComponentInChildren<TMP_Text>();
        Assert.Equal("+25", label.text);
        Play.Do("roll 0.9");
        Assert.False(bonus.gameObject.activeSelf);
        Assert.Equal(4f, signal.transform.position.y, 1);        // rising 2 a second from 2
        Assert.Equal(0.5f, label.color.a, 1);
        Play.Do("roll 1.5");
        Assert.False(signal.gameObject.activeSelf);
        // The label has gone back under its pool's "Inactive" parent.
        Assert.Equal("Inactive", signal.transform.parent.name);  // back in its pool

        var zone = Nearest<SpeedZone>("SpeedZone");
        float before = Body.velocity.x;
        Play.Do("touch SpeedZone");                              // entered, then a push in each of 5 fixed steps, the last due next
        // Each push adds force / mass × step. Example at a 0.02 s step: 4 × 10 / 1.5 × 0.02 ≈
        // 0.53.
        Assert.Equal(before + 4 * 10f / 1.5f * Time.fixedDeltaTime, Body.velocity.x, 2);
        // The zone's texture scrolls at 10 × 0.02 per second of game time, wrapped into 0..1.
        // Example: at 7 s it is 1.4, which wraps to 0.4.
        Assert.Equal(Mathf.Repeat(10f * Time.time * 0.02f, 1f), zone.GetComponent<MeshRenderer>().sharedMaterial.mainTextureOffset.y, 3);
        var part = new GameObject("Part", typeof(SphereCollider));     // a collider of the ball's compound body
        part.transform.SetParent(Player.transform, false);
        Host.RunFrame();                                         // the push still due
        before = Body.velocity.x;
        // A child collider of the ball entering the zone still counts as the ball and adds one
        // push.
        Host.Trigger(part.GetComponent<Collider>(), zone.GetComponent<Collider>(), true);
        Host.RunFrame();
        Assert.Equal(before + 10f / 1.5f * Time.fixedDeltaTime, Body.velocity.x, 2);
        UnityEngine.Object.Destroy(part);

        var bucket = Nearest<BucketObstacle>("Bucket", 8f);
        int sounds = Host.Sounds.Count(s => s.Source == bucket.GetComponent<AudioSource>());
        Play.Do("touch Bucket");
        Play.Do("roll 1.5 4");                                   // slower, so that the bucket stays in view
        Assert.Equal(180f, bucket.transform.localRotation.eulerAngles.y, 1);     // tipped over from the prefab's upright
        Play.Do("roll 1.6 4");
        Assert.Equal(Quaternion.identity, bucket.transform.localRotation);
        // The bucket's own AudioSource plays two more sounds over the tip and the return upright.
        Assert.Equal(sounds + 2, Host.Sounds.Count(s => s.Source == bucket.GetComponent<AudioSource>()));

        var hits = Player.gameObject.AddComponent<Hits>();
        int hitSounds = Host.Sounds.Count(s => s.Clip.name == "ball_earth_hit");
        // The reported force is the hit times the mass of 1.5: 10 gives 15, which raises no
        // collision message, and 20 gives 30, which does and plays the ball's hit sound.
        Play.Do("hit 10");                                       // 15: soft
        Assert.Empty(hits.forces);
        Play.Do("hit 20");                                       // 30: hard
        Assert.Equal(new[] { 30f }, hits.forces);
        var hit = Host.Sounds.Last();
        Assert.Equal(("ball_earth_hit", 0.3f), (hit.Clip.name, hit.VolumeScale));
        Assert.Equal(hitSounds + 1, Host.Sounds.Count(s => s.Clip.name == "ball_earth_hit"));
    }

    [Fact]
    public void TheLavaBallBringsItsGlowAndAHitFlashesIt()
    {
        StartGame("ball_lava");
        Play.Do("roll 5");
        var lava = Player.GetComponentInChildren<LavaAnimation>();
        var material = Player.GetComponent<MeshRenderer>().material;
        var glows = new HashSet<Color>();
        var lights = new HashSet<Color>();
        for (int i = 0; i < 20; i++)
        {
            Play.Do("roll 0.1");
            glows.Add(material.GetColor("_EmissionColor"));
            lights.Add(lava.GetComponent<Light>().color);
        }
        // More than 10 distinct colours out of 20 samples show that the glow and the light
        // animate.
        Assert.True(glows.Count > 10 && lights.Count > 10);
        Play.Do("hit 40");
        // Colours are compared as strings, which compares their rounded components: a hit pins the
        // emission at maxIllumination and switches the smoke to its hit colours.
        Assert.Equal(lava.maxIllumination.ToString(), material.GetColor("_EmissionColor").ToString());
        var smoke = lava.GetComponentInChildren<ParticleSystem>().main.startColor;
        Assert.Equal((lava.hitSmokeMin, lava.hitSmokeMax), (smoke.colorMin, smoke.colorMax));

        Play.Do("roll 1.5");                                     // back to its cycle
        lava.gameObject.SetActive(false);
        lava.SendMessage("BallCollision", 40f);                  // an inactive object gets no message
        lava.gameObject.SetActive(true);
        Play.Do("roll 0.2");
        // No flash came from the message sent while inactive, so the glow is back in its cycle.
        Assert.NotEqual(lava.maxIllumination.ToString(), material.GetColor("_EmissionColor").ToString());
    }

    [Fact]
    public void LosingTheBallRecordsTheGameAndTheEndDialogCountsUpThenRetryAndMenu()
    {
        StartGame();
        var state = BallGameState.instance;
        int coinsBefore = SavedData.TotalCoins;
        Play.Do("roll 3");
        Play.Do("roll 3 26");                                           // past x 75: over 20 points
        Play.Do("touch Coin");
        // Let go: the ball falls through the track and is lost below y -8.
        for (int i = 0; i < 300 && Text("Score") == null; i++) Host.RunFrame();
        int score = state.GamePoints, coins = state.GameCoins;
        Assert.True(score >= 20);
        Assert.Equal(score, SavedData.LastScore);
        Assert.Equal(score, SavedData.HighScore);
        Assert.Equal(1, SavedData.GamePlayed);
        // First game played, so both the rank and the high score belong to it.
        Assert.Equal(1, SavedData.LastRank);
        // The game's coins are added to the saved total.
        Assert.Equal(coinsBefore + coins, SavedData.TotalCoins);
        var ev = StandIn.Analytics.Events.Recorded.Last(e => e.name == "endGame").data;
        Assert.Equal((score, coins), ((int)ev["points"], (int)ev["coins"]));
        // Saved play time is the event's time truncated to whole seconds.
        Assert.Equal((int)(float)ev["time"], SavedData.PlayTimeSeconds);

        var shown = new HashSet<string>();
        // Samples the score across four seconds: it starts at 0 and passes through several values
        // before it settles on the final one.
        for (int i = 0; i < 4 * Host.FrameRate; i++) { shown.Add(Text("Score")); Host.RunFrame(); }
        Assert.True(shown.Count > 3);                            // counted up from 0
        Assert.Contains("0", shown);
        Assert.Equal(Utils.FormatInt(score), Text("Score"));
        Assert.Equal(Utils.FormatInt(state.GameDistance), Text("Distance"));
        Assert.Equal(Utils.FormatInt(score), Text("BestScore"));
        Assert.Equal("#1", Text("Ranking"));
        // The rewards marker is shown exactly when a reward is available.
        Assert.Equal(Singleton.get<AchievementManager>().IsRewardAvailable, Host.FindByName("RewardsAvailable") != null);
        // The end dialog halves the music volume.
        Assert.Equal(0.5f, Singleton.get<MusicLibrary>().VolumeMultiplier);

        Play.Tap("Retry");
        Host.RunSeconds(3.5f);
        // A retry skips the title and is playing again after the countdown.
        Assert.False(state.DemoMode);
        Assert.StartsWith("GameUI", Play.Screens);
        Host.RunSeconds(4f);                                     // the ball falls: a lower score ranks 2nd
        Assert.StartsWith("EndGameDialog", Play.Screens);
        Assert.Equal(2, SavedData.GamePlayed);
        Assert.Equal(2, SavedData.LastRank);
        // The lower second score leaves the high score as it was.
        Assert.Equal(score, SavedData.HighScore);
        Play.Tap("Menu");
        Host.RunSeconds(2f);
        // The menu returns to the title in demo mode.
        Assert.True(state.DemoMode);
        Assert.StartsWith("TitleScreenUI", Play.Screens);
    }
}
