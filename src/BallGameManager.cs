/*
 * Wires the game's sibling components together at startup so that they talk only through events:
 * game-state changes feed saved data and achievements, achievements and saved data feed each
 * other, and purchase results reach both saved data and the UI. Start first fetches each component
 * from this same GameObject and then runs the three setup methods. Those methods only add
 * listeners and keep no further state.
 */
using DRAROVIO.CloudPrefs;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// A central controller for the game, so that the different managers can talk to each other
/// </summary>
[RequireComponent(typeof(Singleton))]
public class BallGameManager : MonoBehaviour
{
    private BallGameState state;
    private IxdaBex.SavedData savedData;
    private DrarovioCloudPrefs cloudPrefs;
    private AchievementManager achievements;
    public IxdaBex.BallLibrary ballLibrary;

    // Use this for initialization
    void Start()
    {
        // Each lookup only logs when its component is absent, but the setup calls at the end of
        // Start use all four fields, so every one must sit on this GameObject.
        this.state = GetComponent<BallGameState>();
        if (!this.state)
        {
            Debug.LogError("BallGameState not found", this.gameObject);
        }

        this.savedData = GetComponent<IxdaBex.SavedData>();
        if (!this.savedData)
        {
            Debug.LogError("SavedData not found", this.gameObject);
        }

        this.achievements = GetComponent<AchievementManager>();
        if (!this.achievements)
        {
            Debug.LogError("AchievementManager not found", this.gameObject);
        }

        this.cloudPrefs = GetComponent<DrarovioCloudPrefs>();
        if (!this.cloudPrefs)
        {
            Debug.LogError("DrarovioCloudPrefs not found", this.gameObject);
        }

        SetupSavedData();
        SetupAchievementManager();
        SetupPurchasing();
    }

    private void SetupSavedData()
    {
        // End-of-game totals go to saved data. BallGameState raises these events only for non-demo
        // games.
        this.state.OnEndGameTimeUpdated.AddListener(this.savedData.IncrementPlayTime);
        this.state.OnEndGameCoinsUpdated.AddListener(this.savedData.IncCoins);
        this.state.OnEndGamePointsUpdated.AddListener(this.savedData.SubmitScore);
        this.cloudPrefs.OnLocalSetFromRemote.AddListener(this.savedData.OnLocalSetFromRemote);
    }

    private void SetupPurchasing()
    {
        // Saved data's success listener is added before the UI's, and UnityEvent runs runtime
        // listeners in the order they were added, so stored data is updated before the UI reacts
        // to the same purchase.
        PurchasingManager.get().OnPurchaseSuccess.AddListener(this.savedData.OnIapProcessed);
        PurchasingManager.get().OnPurchaseError.AddListener(this.savedData.OnIapFailed);
        PurchasingManager.get().OnPurchaseInitiated.AddListener(Singleton.get<BallGameUI>().OnIapInitiated);
        PurchasingManager.get().OnPurchaseSuccess.AddListener(Singleton.get<BallGameUI>().OnIapProcessed);
        PurchasingManager.get().OnPurchaseError.AddListener(Singleton.get<BallGameUI>().OnIapFailed);
    }

    private void SetupAchievementManager()
    {
        this.state.OnGameTimeIncremented.AddListener(this.achievements.OnPlayTimeIncremented);

        this.state.OnGamePointsIncremented.AddListener(this.achievements.OnScoreIncremented);
        this.state.OnGamePointsUpdated.AddListener(this.achievements.OnScoreRecorded);

        this.state.OnGameCoinsIncremented.AddListener(this.achievements.OnCoinsIncremented);
        this.state.OnGameCoinsUpdated.AddListener(this.achievements.OnCoinsUpdated);

        // The wiring runs both ways: saved data reports purchases and shares to achievements, and
        // achievements report unlocks and collected rewards back to saved data.
        this.savedData.OnBallPurchased.AddListener(this.achievements.OnBallPurchased);
        this.savedData.OnFacebookShare.AddListener(this.achievements.OnGameShared);

        this.achievements.OnAchievement.AddListener(this.savedData.OnAchievement);
        this.achievements.OnRewardCollected.AddListener(this.savedData.OnRewardCollected);
    }
}
