using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using IxdaBex;
using DRAROVIO.CloudPrefs;
using IxdaBex.Common;
using IxdaBex.Share;
using Debug = IxdaBex.Debug;

/// <summary>
/// UI support class with methods designed to be hooked up to Unity UI events.
/// </summary>
public class BallGameUI : MonoBehaviour {
	/// <summary>
	/// Open the game settings dialog.
	/// </summary>
	public void openSettings() {
		UiManager.LoadDialog<Dialog>("SettingsDialog");
	}

	/// <summary>
	/// Open the achievements dialog.
	/// </summary>
	public void openAchievements() {
		UiManager.LoadDialog<Dialog>("AchievementsDialog");
	}

	/// <summary>
	/// Show a reward in a Reward Popup dialog.
	/// </summary>
	/// <param name="reward">The Reward to display in the popup.</param>
	public void openRewardPopup(Reward reward) {
		var def = UiManager.LoadDialog<Dialog>("RewardPopup");
		StartCoroutine(SetReward(def, reward));
	}




	private IEnumerator SetReward(UiResourceDef def, Reward reward) {
		while (!def.IsLoaded || !def.instance || !def.instance.gameObject.activeSelf) yield return 0;

		Debug.Log(def.instance.name);
		
		// Passes true so the popup is found even when it sits on an inactive child object.
		def.instance.GetComponentInChildren<RewardPopup>(true).SetReward(reward);
	}

    /// <summary>
    /// Hooked up to the PurchasingManger OnIapInitiated event.
    /// Called when an IAP transaction begins.
    /// </summary>
		/// <param name="iapKey">The key of the IAP that is being purchased.</param>
    public void OnIapInitiated(string iapKey) {
    }

    /// <summary>
    /// Hooked up to the PurchasingManger OnIapProcessed event.
    /// Called when an IAP purchase has succeeded.
    /// </summary>
    /// <param name="iapKey">The key of the IAP that was successfully purchased.</param>
    public void OnIapProcessed(string iapKey) {
    }

    /// <summary>
    /// Hooked up to the PurchasingManger OnIapFailed event.
    /// Called when an IAP purchase failed, for whatever reason.
    /// </summary>
    /// <param name="iapKey">The key of the IAP that failed to purchase.</param>
    /// <param name="reason">The reason the purchase failed. Not yet implemented. </param>
    public void OnIapFailed(string iapKey, string reason) {
    }

    public void RestorePurchases() {
        // Restoring runs only while ads are still enabled; once ads are off, this does nothing.
        if (SavedData.AdsEnabled)
            Singleton.get<PurchasingManager>().RestorePurchases(OnPurchasesRestoredSuccess, OnPurchasesRestoredFailed);
    }

    private void OnPurchasesRestoredSuccess(bool purchasesRestored) {
        // Only the nothing-restored case shows a prompt; a successful restore shows nothing here.
        if (!purchasesRestored) {
            PromptPanel.Open("Restore", "restore_purchases_none", PromptPanel.Buttons.Prompt, null, null);
        }

    }

    private void OnPurchasesRestoredFailed() {
        PromptPanel.Open("Failed", "restore_purchases_failed", PromptPanel.Buttons.Prompt, null, null);
    }

    /// <summary>
    /// Always false, so openStore never offers the sync prompt and openDataSync always returns
    /// early.
    /// </summary>
    public static bool CloudSyncSupported {
        get { return false; }
    }


    /// <summary>
    /// Open the Store. Attempts a cloud sync first, if nescessary.
    /// </summary>
    public void openStore() {
        // Offers a sync first only when remote data exists and has not been synced yet; declining
        // opens the store directly.
        if (CloudSyncSupported && CloudPrefs.HasRemoteData && !CloudPrefs.HasSynced) {
            PromptPanel.Open("Restore", "restore_data_prompt_ios", PromptPanel.Buttons.YesNoButtons, openDataSync, doOpenStore);
        } else {
            doOpenStore();
        }
    }

    private void doOpenStore() {
        // Purchasing is initialised on every store open, before the dialog loads.
        PurchasingManager.get().InitializePurchasing();
        UiManager.LoadDialog<Dialog>("StoreDialog");
    }

    /// <summary>
    /// Open the "Ball Picker" UI, displaying the available balls for choice.
    /// </summary>
    public void openBallPicker() {
        UiManager.LoadDialog<Dialog>("BallPickerDialog");
    }

    /// <summary>
    /// Open the DataSyncDialog. This is only used on iOS builds currently, as 
    /// KVS is used to sync on those platforms.
    /// </summary>
    public void openDataSync() {
        if(!CloudSyncSupported) return; // This shouldn't get hit, but you can never be sure
        
        UiManager.LoadDialog<Dialog>("DataSyncDialog");
    }

    private DrarovioCloudPrefs CloudPrefs {
        get { return Singleton.get<DrarovioCloudPrefs>(); }
    }

    /// <summary>
    /// Copy local settings to the cloud. Only used on iOS.
    /// </summary>
    public void syncDataToCloud() {
        CloudPrefs.CopyAllLocalToRemote();
    }

    /// <summary>
    /// Copy cloud settings to the local machine. Only used on iOS.
    /// </summary>
    public void syncDataFromCloud() {
        CloudPrefs.CopyAllRemoteToLocal();
    }

    /// <summary>
    /// Synchronise local and cloud settings.
    /// </summary>
    public void syncData() {
        CloudPrefs.Synchronise();
    }

    /// <summary>
    /// Open the GetCons dialog, which is used to show coin-based IAP options.
    /// </summary>
    public void openGetCoins() {
        PurchasingManager.get().InitializePurchasing();
        UiManager.LoadDialog<Dialog>("GetCoinsDialog");
    }

    /// <summary>
    /// Pause the game and open the Pause dialog.
    /// </summary>
    public static void openPause() {
        Utils.PauseTime();
        UiManager.LoadDialog<Dialog>("PauseDialog");
    }

    /// <summary>
    /// Open the EndGame dialog.
    /// </summary>
    public static void openEndGame() {
        UiManager.LoadDialog<Dialog>("EndGameDialog");
    }

    /// <summary>
    /// Open the main menu.
    /// </summary>
    public void openMainMenu() {
        // The main menu is the game started in demo mode behind the title screen, after all
        // dialogs close.
        UiManager.CloseAll(doOpenGame(true));
    }

    /// <summary>
    /// Open the game.
    /// </summary>
    public void openGame() {
        // Without an owned ball, play is not started and the store opens instead.
        if(!SavedData.HasBall) {
            openStore();
        } else {
            UiManager.CloseAll(doOpenGame(false));
        }
        
    }

    /// <summary>
    /// Order matters: time is paused, the old panels are unloaded, the screen is captured, and only
    /// then does the game start.
    /// </summary>
    private IEnumerator doOpenGame(bool demoMode) {
        Utils.PauseTime();
        var titleUi = UiResources.instance.Get("TitleScreenUI");
        if(titleUi != null && titleUi.instance != null) {
            (titleUi.instance as UiPanel).UnLoad();
        }

        var gameUi = UiResources.instance.Get("GameUI");
        if (gameUi != null && gameUi.instance != null) {
            (gameUi.instance as UiPanel).UnLoad();
        }
        
        // When an earlier screenshot exists, this waits 0.6 real seconds first, so panels can
        // finish unloading before the next capture.
        if (LastSceneScreenshot != null) {
            yield return new WaitForSecondsRealtime(0.6f);
        }
        
        // The snapshot is taken before StartGame so it shows the scene as it was before play
        // began.
        yield return TakeSnapshot();
        BallGameState.instance.StartGame(demoMode);
        // Real-time wait, because time is paused at this point.
        yield return new WaitForSecondsRealtime(0.6f);
        if(demoMode) 
            UiManager.LoadPanel<UiPanel>("TitleScreenUI", false, 8f);
        else {
            var mgr = Singleton.get<AdManager>();
            // The ad trigger fires only for real games, never in demo mode.
            if(mgr) mgr.Trigger();
            
            UiManager.LoadPanel<UiPanel>("GameUI", false, 8f);
        }
    }

    /// <summary>
    /// Share the player's results on Facebook.
    /// </summary>
    public void shareResultsToFacebook() {
        // Each value is escaped so names with spaces or symbols still form a valid query string.
        var pars = "?n=" + WWW.EscapeURL(SavedData.PlayerName);
        pars = pars + "&s=" + WWW.EscapeURL(SavedData.LastScore.ToString());
        pars = pars + "&r=" + WWW.EscapeURL(SavedData.LastRank.ToString());
        pars = pars + "&l=" + WWW.EscapeURL(LocalisationManager.get().languageCode());
        var story = ScriptableObject.CreateInstance<ShareStory>();
        story.Id = "results";
        story.Url = "https://social.example/slideyball/facebook.php" + pars;
        AnalyticsManager.get().RecordUserEvent("shareResultsInitiated");
        story.OnShareSuccess.AddListener(SavedData.Inst.SharedResultsToFacebook);
        Singleton.get<ShareManager>().Share(story);
    }

    /// <summary>
    /// Start a Facebook invitation.
    /// </summary>
    public void openFacebookInvite() {
        var invitation = ScriptableObject.CreateInstance<ShareInvitation>();
        invitation.Id = "invite";
        invitation.InviteUrl = "https://fb.me/YOUR_APP_LINK_ID";
        invitation.ImageUrl = "http://social.example/slideyball/fb_promo.png";
        AnalyticsManager.get().RecordUserEvent("inviteInitiated");
        invitation.OnShareSuccess.AddListener(SavedData.Inst.SharedInviteToFacebook);
        Singleton.get<ShareManager>().Share(invitation);
    }

    /// <summary>
    /// Show a banner ad.
    /// </summary>
    public void showAd() {
        Debug.Log("ShowAd");
        Singleton.get<AdManager>().ShowAd();
    }

    /// <summary>
    /// Kept static and reused across games; the texture is created once at the screen size of the
    /// first capture.
    /// </summary>
    public static Texture2D LastSceneScreenshot { get; private set; }

    private IEnumerator TakeSnapshot() {
        var width = Screen.width;
        var height = Screen.height;

        // ReadPixels must run after rendering finishes, so this waits for the end of the frame.
        yield return new WaitForEndOfFrame();

        // The texture is not resized if the screen size changes afterward.
        if (!LastSceneScreenshot) {
            LastSceneScreenshot = new Texture2D(width, height, TextureFormat.RGB24, false);
        }

        LastSceneScreenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        LastSceneScreenshot.Apply();
    }
}
