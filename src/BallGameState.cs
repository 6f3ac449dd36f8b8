/*
 * Holds the per-game statistics and turns every change into events for the rest of the game.
 * StartGame resets the counters and the demo flag. The distance and bonus setters feed their
 * difference into the points total, and that setter in turn reports the points and the time since
 * the previous points change. EndGame publishes the final totals and an analytics event. While
 * DemoMode is set, every stat setter returns without changing anything, so demo runs raise no stat
 * events.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// Contains all of the data specific to current game, applicable only for duration of game
/// </summary>
[RequireComponent(typeof(Singleton))]
public class BallGameState : MonoBehaviour
{
    /// <summary>
    /// Resolved through Singleton on every access rather than cached.
    /// </summary>
    public static BallGameState instance => Singleton.get<BallGameState>();

    #region Events
    [System.Serializable]
    public class IntEvent : UnityEvent<int>
    {
    }

    [System.Serializable]
    public class FloatEvent : UnityEvent<float>
    {
    }

    [System.Serializable]
    public class StringEvent : UnityEvent<string>
    {
    }
    #endregion

    #region Public

    // Game events
    public UnityEvent OnGameStarted = new UnityEvent();
    public UnityEvent OnGameEnded = new UnityEvent();
    public StringEvent OnCountdownChanged = new StringEvent();

    // EndGame events
    public FloatEvent OnEndGameTimeUpdated = new FloatEvent();
    public IntEvent OnEndGameCoinsUpdated = new IntEvent();
    public IntEvent OnEndGamePointsUpdated = new IntEvent();

    // Game events
    public BallGameState.FloatEvent OnGameTimeIncremented = new BallGameState.FloatEvent();
    public BallGameState.IntEvent OnGameCoinsUpdated = new BallGameState.IntEvent();
    public BallGameState.IntEvent OnGameCoinsIncremented = new BallGameState.IntEvent();
    public BallGameState.IntEvent OnGamePointsIncremented = new BallGameState.IntEvent();
    public BallGameState.IntEvent OnGamePointsUpdated = new BallGameState.IntEvent();

    #endregion

    #region Variables
    private float _startTime;
    private float _lastIncrementTime;
    private int _gameCoins;
    private int _gameDistance;
    private int _gameBonusPoints;
    private int _gamePoints;
    #endregion

    #region Properties
    // Flag to prevent counting stats from demo mode, should be a better way to do this
    public bool DemoMode
    {
        get; private set;
    }

    public bool GamePaused
    {
        get; set;
    }

    /// <summary>
    /// Seconds since the last StartGame, in Time.time units.
    /// </summary>
    public float GameTime
    {
        get
        {
            return Time.time - this._startTime;
        }
    }

    public int GameCoins
    {
        get
        {
            return this._gameCoins;
        }
        set
        {
            if (this.DemoMode)
            {   // Don't record demo stats
                return;
            }
            // The increment is reported before the stored value changes, so listeners get the
            // difference from the old total; going from 7 to 8 coins raises 1, then 8.
            this.OnGameCoinsIncremented.Invoke(value - this._gameCoins);
            this.OnGameCoinsUpdated.Invoke(value);
            this._gameCoins = value;
        }
    }

    public int GameDistance
    {
        get
        {
            return this._gameDistance;
        }
        set
        {
            if (this.DemoMode)
            {   // Don't record demo stats
                return;
            }
            // Points stay equal to distance plus bonus because only the change is added; raising
            // distance from 10 to 12 adds 2 to the points.
            var diff = value - this._gameDistance;
            this._gameDistance = value;
            this.GamePoints += diff;
        }
    }

    public int GameBonusPoints
    {
        get
        {
            return this._gameBonusPoints;
        }
        set
        {
            if (this.DemoMode)
            {   // Don't record demo stats
                return;
            }
            var diff = value - this._gameBonusPoints;
            this._gameBonusPoints = value;
            this.GamePoints += diff;
        }
    }

    public int GamePoints
    {
        get
        {
            return this._gamePoints;
        }
        private set
        {
            if (this.DemoMode)
            {   // Don't record demo stats
                return;
            }
            // A new value of zero raises no increment, so the reset in StartGame reports no points
            // gained or lost.
            if (value != 0) {
                this.OnGamePointsIncremented.Invoke(value - this._gamePoints);
            }
            this._gamePoints = value;
            this.OnGamePointsUpdated.Invoke(this._gamePoints);
            // Each points change also reports the seconds since the previous change or since the
            // start; changes at 12.0 and 12.5 report 0.5.
            this.OnGameTimeIncremented.Invoke(Time.time - this._lastIncrementTime);
            this._lastIncrementTime = Time.time;
        }
    }

    #endregion

    #region MonoBehaviour Methods
    // Use this for initialization
    void Start()
    {
        this.GamePaused = false;
        // The first session after load is a demo, so nothing is recorded until a later StartGame
        // with false.
        this.StartGame(true);
    }
    #endregion

    #region Methods
    // Signals that a new game session has begun
    public void StartGame(bool demoMode)
    {
        // Both timers start here, so the first time increment measures from the game's start.
        this._startTime = Time.time;
        this._lastIncrementTime = this._startTime;

        // DemoMode is set before the resets below, so in a demo those setters return early and
        // raise nothing.
        this.DemoMode = demoMode;

        // Reset the game stats; the last game's values are cleared first, so the resets report no
        // negative increments to the running totals.
        this._gameCoins = this._gameDistance = this._gameBonusPoints = this._gamePoints = 0;
        this.GameCoins = 0;
        this.GameDistance = 0;
        this.GameBonusPoints = 0;
        this.GamePoints = 0;

        this.OnGameStarted.Invoke();
    }

    // Signals that the game has ended
    public void EndGame()
    {
        if (!this.DemoMode)
        {   // Only record non-demo stats

            this.OnEndGameTimeUpdated.Invoke(this.GameTime);
            this.OnEndGamePointsUpdated.Invoke(this.GamePoints);
            this.OnEndGameCoinsUpdated.Invoke(this.GameCoins);
            AnalyticsManager.get().RecordUserEvent("endGame", new Dictionary<string, object> {
                { "time", this.GameTime },
                { "distance", this.GameDistance },
                { "bonus", this.GameBonusPoints },
                { "points", this.GamePoints },
                { "coins", this.GameCoins },
            });
        }

        // Raised in demo mode too, unlike the events above.
        this.OnGameEnded.Invoke();
    }

    public void CountDown(string value)
    {
        // Listeners display the string, and the player passes an empty string to clear it.
        this.OnCountdownChanged.Invoke(value);
    }
    #endregion
}
