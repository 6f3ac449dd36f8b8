/*
 * Shows the coin total, owned-ball count and best score side by side for the cloud copy and the
 * device copy of saved data, and copies data between the two. OnEnable fills both boxes. Each sync
 * action hands the copy to BallGameUI, reactivates the panel, and refreshes only the box whose
 * store changed. SetValues starts one coroutine per text field, which counts from the number
 * currently shown to the stored value over one second.
 */
using UnityEngine;
using System;
using System.Collections;
using IxdaBex;
using DRAROVIO.CloudPrefs;
using TMPro;

public class DataSyncPanel : MonoBehaviour {
  [System.Serializable]
  public struct LocationBox {
    public TMP_Text coinsText;
    public TMP_Text ballsText;
    public TMP_Text bestText;
  }

  public LocationBox cloudBox;
  public LocationBox deviceBox;
  public GameObject syncToCloudButton;
  public GameObject syncFromCloudButton;
  


  void OnEnable() {
    RefreshCloud();
    RefreshDevice();
  }

  DrarovioCloudPrefs CloudPrefs {
    get {
      return Singleton.get<DrarovioCloudPrefs>();
    }
  }

  public void DeviceToCloudPrompt() {
    // Overwriting an existing cloud copy asks for confirmation first; with no remote data the
    // upload runs at once.
    if (CloudPrefs.HasRemoteData) {
      PromptPanel.Open("warning", "device_to_cloud_prompt", PromptPanel.Buttons.YesNoButtons, DoSyncDataToCloud, null);
    }
    else {
      DoSyncDataToCloud();
    }
  }

  public void CloudToDevicePrompt() {
    bool hasRemote = CloudPrefs.HasRemoteData;
    // With no remote data there is nothing to pull, so the request is ignored.
    if (!hasRemote) {
      return;
    }

    // Confirmation is asked only once a sync has already happened; a first pull runs straight
    // away.
    if (CloudPrefs.HasSynced) {
      PromptPanel.Open("warning", "cloud_to_device_prompt", PromptPanel.Buttons.YesNoButtons, DoSyncDataFromCloud, null);
    }
    else {
      DoSyncDataFromCloud();
    }
  }

  void DoSyncDataToCloud() {
    Singleton.get<BallGameUI>().syncDataToCloud();
    // The panel is reactivated before refreshing because StartCoroutine, used by SetValues, cannot
    // start coroutines on an inactive GameObject.
    gameObject.SetActive(true);
    RefreshCloud();
  }

  void DoSyncDataFromCloud() {
    bool hasRemote = CloudPrefs.HasRemoteData;
    if (!hasRemote) {
      return;
    }

    Singleton.get<BallGameUI>().syncDataFromCloud();
    gameObject.SetActive(true);
    RefreshDevice();
  }

  public void RefreshCloud() {
    SetValues(cloudBox, DrarovioCloudPrefs.ValueStore.Cloud);

    bool hasRemote = CloudPrefs.HasRemoteData;
    // The pull button flickers only while remote data exists; if it has no ImagFlicker, the
    // highlight step is skipped.
    var flicker = syncFromCloudButton.GetComponent<ImagFlicker>();
    if (flicker) {
      if (hasRemote) {
        flicker.turnOn();
      }
      else {
        flicker.turnOff();
      }
    }
  }

  public void RefreshDevice() {
    SetValues(deviceBox, DrarovioCloudPrefs.ValueStore.Local);
  }

  void SetValues(LocationBox location, DrarovioCloudPrefs.ValueStore store) {
    StartCoroutine(UpdateValue(location.coinsText, DrarovioCloudPrefs.GetInt(SavedData.TOTALCOINS_KEY, 0, store)));
    StartCoroutine(UpdateValue(location.ballsText, totalBalls(store)));
    StartCoroutine(UpdateValue(location.bestText, DrarovioCloudPrefs.GetInt(SavedData.BESTSCORE_KEY, 0, store)));
  }

  IEnumerator UpdateValue(TMP_Text field, int newValue) {
    float startTime = Time.time;
    float endTime = startTime + 1.0f;
    // The start value is parsed from the text already shown, after removing thousands commas, so
    // the field must hold a formatted integer.
    int startValue = Int32.Parse(field.text.Replace(",", string.Empty));
    while (Time.time < endTime) {
      // The divisor is the one-second duration: going from 100 to 300, the field shows 200 after
      // 0.5 s.
      field.text = Utils.FormatInt((int)Mathf.Lerp(startValue, newValue, (Time.time - startTime) / 1));
      yield return 0;
    }
    field.text = Utils.FormatInt(newValue);
  }

  int totalBalls(DrarovioCloudPrefs.ValueStore store) {
    int numBalls = 0;
    foreach (var ball in Singleton.get<BallGameManager>().ballLibrary.BallKeys) {
       // A ball counts as owned in a store when its owned key holds the ball's own key; the empty
       // default counts as not owned.
       if (DrarovioCloudPrefs.GetString(SavedData.OwnedBallKey(ball), string.Empty, store) == ball) {
        numBalls++;
       }
    }
    return numBalls;
  }
}
