// Start-up to the main menu, the demo rounds.
using IxdaBex;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartUpOpensTheTitleOverADemoAndUnloadsTheLoader()
    {
        Play.Start(toMenu: false);
        var loader = Host.FindByName("GameLoader");
        Assert.NotNull(loader);
        Host.RunFrame();
        // Held at 0.9 until every scene has loaded: nothing of the main scene is awake yet.
        Assert.False(Singleton.get());
        Host.RunSeconds(3f);
        Assert.True(Singleton.get());
        Assert.True(UiResources.instance.IsReady);
        Assert.StartsWith("TitleScreenUI", Play.Screens);
        Assert.True(BallGameState.instance.DemoMode);
        Assert.False(loader);
        Assert.Equal(-1, SceneManager.GetSceneByName(Scenes.Loader).buildIndex);
    }

    [Fact]
    public void DemoRoundsResetAtOnceAndRecordNothing()
    {
        Play.Start();
        var player = BallGamePlayer.inst;
        int resets = 0;
        BallGameState.instance.OnGameStarted.AddListener(() => resets++);
        var ballsUsed = new HashSet<Mesh>();
        var starts = Host.Log.Count(l => l.Contains("RESETTING GAME"));
        float drift = 0f;                              // how far the start panels are steered off z 0
        for (int i = 0; i < 60 * Host.FrameRate; i++)
        {
            Host.RunFrame();
            foreach (var p in Host.FindByName("LevelBuilder").GetComponentsInChildren<LevelPanel>())
                if (p.name.StartsWith("Start")) drift = Math.Max(drift, Math.Abs(p.transform.position.z));
        }
        Assert.InRange(drift, 0f, 2f);                 // within the track's random offset
        Assert.True(Host.Log.Count(l => l.Contains("RESETTING GAME")) - starts >= 5);
        Assert.Equal(0, resets);                       // the player resets itself, no new game is started
        Assert.Equal(0, BallGameState.instance.GamePoints);
        Assert.Equal(0, SavedData.GamePlayed);
        Assert.DoesNotContain(StandIn.Analytics.Events.Recorded, e => e.name == "endGame");
        Assert.DoesNotContain("EndGameDialog", Play.Screens);
    }
}
