// Pause, resume and the back key; dialogs, panels and transitions; settings; prompts.
using IxdaBex;
using IxdaBex.Common;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DialogTests
{
    /// <summary>
    /// The image on "DialogCanvas" is the shared backdrop behind open dialogs; its alpha and
    /// enabled flag show whether it is faded in, fading or off.
    /// </summary>
    static Image Backdrop => Host.FindByName("DialogCanvas").GetComponent<Image>();
    /// <summary>
    /// Passing true lets it return inactive objects too, which the activeSelf checks need; the
    /// plain FindByName returns null for an inactive object, as the Menu and Quit checks below
    /// show.
    /// </summary>
    static GameObject Screen(string name) => Host.FindByName(name, true);

    [Fact]
    public void PauseStopsTimeUntilClosedAndBackWithNoDialogGoesToTheHandler()
    {
        Play.Start();
        SavedData.CurrentBall = "ball_earth";
        Play.Tap("Play");
        int backs = 0;
        // Counts every call that reaches the handler, so back presses swallowed by an open dialog
        // can be told apart from ones that get through.
        Play.Get<UiBackButtonHandler>().OnBackButtonPressed.AddListener(() => backs++);
        // Runs the pause cycle twice, closing once with the Close button and once with the back
        // key, and each must restore the time scale to 1.
        foreach (var close in new[] { "Close", "back" })
        {
            Play.Tap("Pause");
            Assert.Equal(0f, Time.timeScale);
            Assert.StartsWith("PauseDialog", Play.Screens);
            Play.Do("background");                     // a dialog is open: not a back press
            if (close == "back") Play.Do("back"); else Play.Tap("Close");
            Assert.Equal(1f, Time.timeScale);
            Assert.DoesNotContain("PauseDialog", Play.Screens);
        }
        // Both back presses inside the loop only closed the dialog, so none reached the handler.
        Assert.Equal(0, backs);
        Play.Do("back");
        // With no dialog open, "background" reaches the handler just as back does, so the count
        // goes from 0 to 2.
        Play.Do("background");
        Assert.Equal(2, backs);
    }

    [Fact]
    public void SceneUtilPauseScreenSizesToItsPanelFadesAndResumesAndKeyListenerEscapes()
    {
        Play.Start();
        // The pause screen starts inactive with a translucent red image whose alpha of 0.8 must
        // survive the fade.
        var screen = new GameObject("PauseScreen", typeof(RectTransform), typeof(Image));
        screen.GetComponent<Image>().color = new Color(1, 0, 0, 0.8f);
        screen.SetActive(false);
        // Two panels: Menu asks for a maximum height of 1400, and Quit gives NaN, which means no
        // height.
        foreach (var (n, h) in new[] { ("Menu", 1400f), ("Quit", float.NaN) })
        {
            var panel = new GameObject(n, typeof(RectTransform), typeof(PauseScreenPanel));
            panel.GetComponent<PauseScreenPanel>().m_maxHeight = h;
            panel.transform.SetParent(screen.transform, false);
        }
        var fade = new GameObject("Fade", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        var util = new GameObject("SceneUtil", typeof(SceneUtil), typeof(KeyListener)).GetComponent<SceneUtil>();
        util.pauseScreen = screen; util.fadeOutImage = fade; util.defaultPauseScreenPanel = "Menu";
        // Lets the new components start before the escape key is pressed.
        Host.RunSeconds(1f);
        var rt = screen.GetComponent<RectTransform>();
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(6);
        Assert.InRange(screen.transform.localScale.x, 0.1f, 0.9f);     // fading in, time stopped
        Assert.Equal(0f, Time.timeScale);
        Host.RunSeconds(0.5f);
        Assert.Equal(Vector3.one, screen.transform.localScale);
        Assert.Equal(0.8f, screen.GetComponent<Image>().color.a, 3);
        Assert.Equal(0.7f, fade.color.a, 3);
        // On the 1920-high reference screen a 1400 maximum gives a sizeDelta of 1400 - 1920 =
        // -520.
        Assert.Equal(1400f - 1920f, rt.sizeDelta.y);
        Assert.True(Host.FindByName("Menu"));
        // Only the default panel is shown; Quit is present but inactive.
        Assert.False(Host.FindByName("Quit"));
        util.pauseScene("Quit");                                        // open: resized only, no height given
        Host.RunSeconds(0.5f);
        Assert.Equal(-400f, rt.sizeDelta.y);
        Assert.True(Host.FindByName("Quit"));
        // Resuming runs the fade backwards, and time stays stopped until it ends.
        util.resumeScene();
        Host.RunFrames(6);
        Assert.InRange(screen.transform.localScale.x, 0.1f, 0.9f);
        Assert.Equal(0f, Time.timeScale);
        Host.RunSeconds(0.5f);
        Assert.False(screen.activeSelf);
        Assert.False(fade.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        util.pauseScreen = null;                                        // no pause screen: escape loads scene 0
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(2);
        Assert.True(fade.gameObject.activeSelf);                        // fading to black again
        bool loaded = false;
        // Polls for up to 90 frames because the loader appears partway through the fade; loading
        // scene 0 then destroys the SceneUtil, which Unity's null check reports as false.
        for (int i = 0; i < 90; i++) { Host.RunFrame(); loaded |= Host.FindByName("GameLoader"); }
        Assert.True(loaded);
        Assert.False(util);
    }

    [Fact]
    public void StackedDialogsShowTheTopOverAFadedBackdropWithTheirTransitions()
    {
        Play.Start();
        // Opening the ball picker from the store hides the store's dialog but keeps it underneath
        // on the stack.
        Play.Tap("Store");
        Play.Tap("Balls");
        Assert.False(Screen("StoreDialog").activeSelf);
        Assert.True(Screen("BallPickerDialog").activeSelf);
        Assert.Equal(0.6f, Backdrop.color.a, 3);
        Play.Do("back");                                                // one press closes one dialog
        Assert.True(Screen("StoreDialog").activeSelf);
        Assert.False(Screen("BallPickerDialog").activeSelf);
        // Tapped through Host and then stepped frame by frame, so the backdrop can be caught
        // between its 0.6 and zero.
        Host.Tap("Close");
        Host.RunFrames(9);
        Assert.InRange(Backdrop.color.a, 0.1f, 0.5f);
        Host.RunSeconds(0.5f);
        Assert.False(Backdrop.enabled);
        Assert.False(Screen("StoreDialog").activeSelf);

        Host.Tap("Settings");                                           // slides in from the top, out to the bottom
        Host.RunFrames(6);
        var settings = Screen("SettingsDialog").transform;
        // A y above 100 after six frames means the dialog is still entering from above the centre.
        Assert.True(settings.localPosition.y > 100f);
        Assert.False(Host.Tap("Play"));                                 // the title lies under the backdrop
        Assert.InRange(Backdrop.color.a, 0.1f, 0.5f);
        Host.RunSeconds(1f);
        Assert.Equal(0f, settings.localPosition.y, 3);
        Host.Tap("Close");
        Host.RunFrames(6);
        Assert.True(settings.localPosition.y < -100f);
        Host.RunSeconds(1f);
        Assert.False(settings.gameObject.activeSelf);

        Host.SetScreen(1080, 2400);                                     // 240 beyond the reference at top and bottom
        var slide = settings.GetComponent<UiSlideTransition>();
        (slide.edgeBased, slide.inDirection) = (true, UiSlideTransition.Direction.Random);
        for (int i = 0; i < 4; i++)
        {
            Host.Tap("Settings");
            Host.RunFrames(3);
            var from = settings.localPosition;
            Host.RunSeconds(1f);
            var d = from - settings.localPosition;                      // rests at the screen's edge on the side it came from
            // When the motion is mostly vertical, the sign of d.y gives the side it came from.
            // Example: entering from the top makes d.y positive, so it rests at +240, that is
            // (2400 - 1920) / 2. When the motion is mostly sideways it must rest at y 0.
            Assert.Equal(Math.Abs(d.y) > Math.Abs(d.x) ? Math.Sign(d.y) * 240f : 0f, settings.localPosition.y, 1);
            Play.Tap("Close");
        }
        // Back to the reference size so the later positions and sizes match it.
        Host.SetScreen(1080, 1920);

        PromptPanel.Open("Restore", "Restore", PromptPanel.Buttons.Prompt, null, null);   // fades in (reversed)
        Host.RunFrames(8);
        var promptImage = Screen("PromptDialog").GetComponent<Image>();
        Assert.InRange(promptImage.color.a, 0.1f, 0.9f);
        Host.RunSeconds(0.5f);
        Assert.Equal(1f, promptImage.color.a);
        Play.Tap("OK");

        // With a ball chosen, Play starts a game instead of opening the store, which is what opens
        // the game's pause button.
        SavedData.CurrentBall = "ball_earth";
        Play.Tap("Play");
        Host.Tap("Pause");                                              // grows from nothing
        Host.RunFrames(4);
        Assert.InRange(Screen("PauseDialog").transform.localScale.x, 0.1f, 0.9f);
        Host.RunSeconds(0.5f);
        Assert.Equal(1f, Screen("PauseDialog").transform.localScale.x);
        Play.Tap("Close");
    }

    [Fact]
    public void ABarFromTheInitialListClosesOnlyAfterItsLastHolderLetsGo()
    {
        Play.Start();
        var bar = UiResources.instance.Get("AchievementBar").instance;
        // The bar is built from the initial list but stays inactive until something holds it.
        Assert.False(bar.gameObject.activeSelf);
        Play.Tap("Settings");
        Play.Tap("Close");
        // The dependency list makes each opening of the settings dialog hold the bar.
        Screen("SettingsDialog").AddComponent<UiDependencies>().uiDependencies = new List<string> { "AchievementBar" };
        Play.Tap("Settings");                                           // holder 1: the dialog's dependencies
        Assert.True(bar.gameObject.activeInHierarchy);
        UiManager.incrementUiReference("AchievementBar");               // holder 2
        Play.Tap("Close");
        // Closing the dialog drops one hold, and the manual one still keeps the bar shown.
        Assert.True(bar.gameObject.activeInHierarchy);
        UiManager.decrementUiReference("AchievementBar");
        // The release shows only after a couple of frames.
        Host.RunFrames(2);
        Assert.False(bar.gameObject.activeSelf);
        // Every hold has been released, so the reference count is back at zero.
        Assert.Equal(0, UiResources.instance.Get("AchievementBar").ReferenceCount);
        UiManager.incrementUiReference("GetCoinsDialog");               // let go before its scene has loaded
        UiManager.decrementUiReference("GetCoinsDialog");
        Host.RunSeconds(1f);
        // Once the load finishes, the dialog stays hidden, because its count was already zero.
        Assert.False(Screen("GetCoinsDialog").activeSelf);
    }

    [Fact]
    public void SettingsControlsSetThePreferencesThatReachTheGameAndLastIntoTheNextRun()
    {
        Play.Start();
        // Opening and closing the ball picker leaves its inactive picker object to be found with
        // the true flag.
        Play.Tap("Balls");
        Play.Tap("Close");
        var picked = Host.FindByName("BallPicker", true).GetComponent<BallPicker>();
        Material low = new Material(Shader.Find("Standard")), high = new Material(Shader.Find("Standard"));
        var shaded = new GameObject("Shaded", typeof(MeshRenderer));
        shaded.SetActive(false);
        // High needs at least Good quality and low needs Fastest, so activating the object at the
        // default graphics level of 3 picks high.
        shaded.AddComponent<MultiShader>().levels = new[] {
            new MultiShader.Level { minLevel = QualityLevel.Good, material = high }, new MultiShader.Level { minLevel = QualityLevel.Fastest, material = low } };
        shaded.SetActive(true);
        Assert.Same(high, shaded.GetComponent<Renderer>().sharedMaterial);
        Assert.Equal(1024, picked.renderTex.width);
        Play.Tap("Settings");
        Assert.Contains("slider SfxVolume: 1\n  slider MusicVolume: 1\n  toggle VisibleBeat: on\n  slider Graphics: 3\n  dropdown Language: English", Play.Screens);
        // 7 lies above the range, so the slider reads its maximum of 1.
        Play.Do("set SfxVolume 7");                                     // clamped to the preference's range
        Assert.Contains("slider SfxVolume: 1\n", Play.Screens);
        // Every set command echoes a line beginning "set ", which is how a successful change
        // shows.
        foreach (var line in new[] { "set SfxVolume 0.4", "set MusicVolume 0.2", "set VisibleBeat off", "set Graphics 1", "set Language German" })
            Assert.StartsWith("set ", Play.Do(line));
        Assert.Contains("slider SfxVolume: 0.4\n  slider MusicVolume: 0.2\n  toggle VisibleBeat: off\n  slider Graphics: 1\n  dropdown Language: German", Play.Screens);
        Assert.Equal(0.4f, Preferences.getPreferenceValue<float>(Preferences.Key.SfxVolume));
        Assert.Equal(0.2f, Preferences.getPreferenceValue<float>(Preferences.Key.MusicVolume));
        Assert.False(Preferences.getPreferenceValue<bool>(Preferences.Key.VisibleBeat));
        Assert.Equal("de", LocalisationManager.get().languageCode());
        // Every AudioSource on the player after the first takes the new effects volume.
        Assert.All(BallGamePlayer.inst.GetComponents<AudioSource>().Skip(1), s => Assert.Equal(0.4f, s.volume));
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        // Graphics 1 brings quality level 1, a 1/30 s physics step (0.0333…) and a 30 fps target.
        Assert.Equal(0.033333335f, Time.fixedDeltaTime);
        Assert.Equal(30, Application.targetFrameRate);
        var fps = new GameObject("Fps", typeof(TextMeshProUGUI), typeof(FpsCounter)).GetComponent<TMP_Text>();
        Host.RunSeconds(0.5f);
        Assert.Equal("30.00", fps.text);                               // the frames run at the game's rate
        // The lower level halves the picker's render texture from 1024 to 512, and the shader
        // component falls back to the material for Fastest.
        Assert.Equal(512, picked.renderTex.width);
        Assert.Same(low, shaded.GetComponent<Renderer>().sharedMaterial);
        Play.Tap("Close");

        Play.Start(keepData: true);                                     // the next run keeps the saved data
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Play.Tap("Settings");
        Assert.Contains("slider SfxVolume: 0.4\n  slider MusicVolume: 0.2\n  toggle VisibleBeat: off\n  slider Graphics: 1\n  dropdown Language: German", Play.Screens);
    }

    [Fact]
    public void PreferencesClampOutOfRangeValuesAndRefuseWrongTypes()
    {
        Play.Start();
        // Out-of-range values are clamped: SfxVolume to 0..1 and Graphics to 0..5, so 9 reads back
        // as 5 and -2 as 0.
        Preferences.setPreferenceValue(Preferences.Key.SfxVolume, 1.5f);
        Preferences.setPreferenceValue(Preferences.Key.Graphics, 9);
        Assert.Equal(1f, Preferences.getPreferenceValue<float>(Preferences.Key.SfxVolume));
        Assert.Equal(5, Preferences.getPreferenceValue<int>(Preferences.Key.Graphics));
        Preferences.setPreferenceValue(Preferences.Key.Graphics, -2);
        Assert.Equal(0, Preferences.getPreferenceValue<int>(Preferences.Key.Graphics));
        // Each of these three is refused and leaves the stored value as it was: Language stays 0,
        // SfxVolume stays at the 1 it was clamped to, and VisibleBeat stays true.
        Preferences.setPreferenceValue(Preferences.Key.Language, 99);     // not a language
        Preferences.setPreferenceValue(Preferences.Key.SfxVolume, 0);     // an int for a float
        Preferences.setPreferenceValue(Preferences.Key.VisibleBeat, "no");
        Assert.Equal(0, Preferences.getPreferenceValue<int>(Preferences.Key.Language));
        Assert.Equal(1f, Preferences.getPreferenceValue<float>(Preferences.Key.SfxVolume));
        Assert.True(Preferences.getPreferenceValue<bool>(Preferences.Key.VisibleBeat));
    }

    [Fact]
    public void PromptsShowTheLocalisedTextAndEachButtonRunsItsActionAndCloses()
    {
        Play.Start();
        var said = new List<string>();
        // Title and message are keys: "warning" shows as "Warning", and the Prompt layout shows
        // only OK next to Close.
        PromptPanel.Open("warning", "backup_data_prompt", PromptPanel.Buttons.Prompt, () => said.Add("ok"), () => said.Add("no"));
        Host.RunSeconds(1f);
        Assert.StartsWith("PromptDialog\n  button Close\n  text Title: \"Warning\"\n  text Message: \"Back up your coins and balls to the cloud?\"\n  button OK\nTitleScreenUI", Play.Screens);
        Play.Tap("OK");
        // Only the first action runs for OK, and the dialog closes.
        Assert.Equal(new[] { "ok" }, said);
        Assert.DoesNotContain("PromptDialog", Play.Screens);
        foreach (var answer in new[] { "Yes", "No" })
        {
            // The Yes/No layout opens twice: Yes runs the first action and No runs the second.
            PromptPanel.Open("Backup", "restore_purchases_none", PromptPanel.Buttons.YesNoButtons, () => said.Add("yes"), () => said.Add("no"));
            Host.RunSeconds(1f);
            Assert.StartsWith("PromptDialog\n  button Close\n  text Title: \"Backup\"\n  text Message: \"There were no purchases to restore.\"\n  button Yes\n  button No\nTitleScreenUI", Play.Screens);
            Play.Tap(answer);
            Assert.DoesNotContain("PromptDialog", Play.Screens);
        }
        Assert.Equal(new[] { "ok", "yes", "no" }, said);
    }
}
