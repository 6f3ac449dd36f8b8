/*
 * Drives the end-of-game results dialog. Its fields reset to zero while it opens. Once it is open,
 * distance, bonus, coins and score count up one after another with a sound, the best score and
 * ranking are filled in, and the music volume is halved. The ranking text also follows later rank
 * updates from HighScore.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using IxdaBex;
using IxdaBex.Common;

namespace IxdaBex {
  public class EndGamePanel : MonoBehaviour {
    public AudioClip pointsSound;
    public GameObject rewardsAvailable;
    public TMP_Text distance;
    public TMP_Text bonus;
    public TMP_Text coins;
    public TMP_Text score;
    public TMP_Text bestScore;
    public TMP_Text ranking;

    
    private void setRankingText(int newRank)
    {      
      ranking.text = "#" + Utils.FormatInt(newRank);
    }

    void Start() {
      // Subscribing here means a rank that arrives after the score is submitted still updates the
      // text while the dialog is shown.
      Singleton.get<HighScore>().OnRankingChanged.AddListener(OnRankingChanged);
    }

    void OnEnable() {
      rewardsAvailable.SetActive(Singleton.get<AchievementManager>().IsRewardAvailable);
      
    }

    void OnDialogOpening() {
      distance.text = "0";
      bonus.text = "0";
      coins.text = "0";
      score.text = "0";
    }

    void OnDialogOpened() {
      StartCoroutine(UpdateScores());      
      // Best score comes from SavedData.HighScore, the all-time maximum stored by SubmitScore.
      bestScore.text = Utils.FormatInt(SavedData.HighScore);
      var music = GetComponentInParent<IxdaBex.Common.MusicLibrary>();
      if (music) {
        music.VolumeMultiplier = 0.5f;
      }
      setRankingText(Singleton.get<HighScore>().LastRank);
    }

    /// <summary>
    /// A stage runs only when its value is above zero. The 0.25 s pauses use realtime, so they
    /// still elapse when Time.timeScale is 0.
    /// </summary>
    IEnumerator UpdateScores() {      
      if (BallGameState.instance.GameDistance > 0) {
        yield return UpdateValue(distance, BallGameState.instance.GameDistance);
        yield return new WaitForSecondsRealtime(0.25f);
      }

      if (BallGameState.instance.GameBonusPoints > 0) {
        yield return UpdateValue(bonus, BallGameState.instance.GameBonusPoints);
        yield return new WaitForSecondsRealtime(0.25f);
      }

      if (BallGameState.instance.GameCoins > 0) {
        yield return UpdateValue(coins, BallGameState.instance.GameCoins);
        yield return new WaitForSecondsRealtime(0.25f);
      }

      if (BallGameState.instance.GamePoints > 0) {
        yield return UpdateValue(score, BallGameState.instance.GamePoints);
      }
    }

    IEnumerator UpdateValue(TMP_Text text, int value) {
      if (value != 0) {
        // The sound is skipped for a zero value.
        GetComponent<AudioSource>().PlayOneShot(pointsSound, Preferences.getPreferenceValue<float>(Preferences.Key.SfxVolume));        
      }
      int currentValue = 0;
      float startTime = Time.unscaledTime;
      float targetTime = startTime + 0.5f;
      // The loop ends once Lerp reaches the value at 0.5 s of unscaled time; for 200, it shows 100
      // at 0.25 s. A negative value skips the loop, and the final line sets the text.
      while (currentValue < value) {
        currentValue = (int)Mathf.Lerp(0, value, (Time.unscaledTime - startTime) / 0.5f);
        text.text = Utils.FormatInt(currentValue);
        yield return 0;
      }

      text.text = Utils.FormatInt(value);
    }

    void OnRankingChanged(int newRank)    
    {     
      setRankingText(newRank);    
    }
  }
}
