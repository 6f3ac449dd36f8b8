/*
 * Animates the coins bar counter whenever the saved total changes, playing a coin-in or coin-out
 * sound. It keeps the bar shown through UiManager "CoinsBar" reference counts. Each update adds a
 * reference, which the counting coroutine removes when it finishes. When autoClose is set, the
 * coroutine removes one more reference after a further second. Only the first instance to wake
 * adds the event listeners, because the registered flag is static.
 */
using UnityEngine;
using System.Collections;
using IxdaBex;
using TMPro;
using IxdaBex.Common;
using Debug = IxdaBex.Debug;

public class SavedDataWatcher : MonoBehaviour {

  /// <summary>
  /// Static, so it survives across instances and scene loads; later instances register nothing.
  /// </summary>
  static bool registered = false;
  public TMP_Text numCoins;
  public AudioClip moneyInSound;
  public AudioClip moneyOutSound;
  bool autoClose = false;


  // Use this for initialization
  void Awake () {
    Debug.Log("SDW Awake");
    if (!registered) {
      Debug.Log("SDW NOT Registered");
      registered = true;
      SavedData.OnCoinsUpdated.AddListener(OnCoinsUpdated);
      Singleton.get<AdManager>().onBeforeAdStart.AddListener(OnBeforeAdStart);
      Singleton.get<AdManager>().onAdCancelled.AddListener(OnAdCancelled);
    }    
  }

  void OnBeforeAdStart() {
    // An ad start holds the bar open with an extra reference, which a coin update later releases
    // via autoClose.
    autoClose = true;
    UiManager.incrementUiReference("CoinsBar");
  }

  void OnAdCancelled() {
    // A cancelled ad releases the reference it took and clears the flag.
    autoClose = false;
    UiManager.decrementUiReference("CoinsBar");
  }

  void Start() {
    if (numCoins != null) {
      numCoins.text = Utils.FormatInt(SavedData.TotalCoins);
    }
  }

  public void OnCoinsUpdated() {
    if (!isActiveAndEnabled) {
      // An update that arrives while the bar is inactive also marks the extra reference for
      // release.
      autoClose = true;
      Debug.Log("CoinsBar Not active");        
    }
    UiManager.incrementUiReference("CoinsBar");
    Debug.Log("CoinsBar " + (isActiveAndEnabled ? "IS" : "IS NOT") + " active");
    if (numCoins != null) {      
      int newValue = SavedData.TotalCoins;
      // The previous total is rebuilt from the last change: a total of 150 after +50 counts from
      // 100.
      int oldValue = newValue - SavedData.LastCoinsIncrement;
      var audioSource =  GetComponent<AudioSource>();
      if (audioSource) {
        if (oldValue > newValue) {
          audioSource.PlayOneShot(moneyOutSound, Preferences.getPreferenceValue<float>(Preferences.Key.SfxVolume));
        }
        else if (oldValue < newValue) {
          audioSource.PlayOneShot(moneyInSound, Preferences.getPreferenceValue<float>(Preferences.Key.SfxVolume));
        }
      }
      
      if (gameObject.activeInHierarchy) {
        StartCoroutine(updateValue(numCoins, oldValue, newValue, 1.0f));        
      }
    }
  }

  IEnumerator updateValue(TMP_Text textField, int fromValue, int toValue, float seconds) {    
    var endTime = Time.unscaledTime + seconds;
    while (Time.unscaledTime < endTime) {
      yield return null;
      // Uses unscaled time, so it keeps counting while the game is paused. With one second and
      // 0.25 s left, counting from 100 to 200 shows 175.
      var newValue = (int)Mathf.Lerp(fromValue, toValue, (1.0f - (endTime - Time.unscaledTime)) / seconds);
      textField.text = Utils.FormatInt(newValue);
    }

    // Waits a second, then releases the extra reference taken by an ad start or an inactive-time
    // update, before releasing this update's own reference.
    if (autoClose) {
      autoClose = false;
      yield return new WaitForSecondsRealtime(1.0f);
      UiManager.decrementUiReference("CoinsBar");
    }
    UiManager.decrementUiReference("CoinsBar");
  }
}
