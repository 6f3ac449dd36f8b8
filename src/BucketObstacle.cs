/*
 * Tips the obstacle half a turn about its local Y axis when something enters its trigger, holds it
 * there for a second, then swings it back. Awake stores the resting rotation, which both the
 * return swing and OnRecycled restore. The _triggered flag stays set for the whole sequence, so a
 * trigger entered while it is still running starts nothing new.
 */
using UnityEngine;
using System.Collections;
using IxdaBex.Common;

public class BucketObstacle : Obstacle {

  private AudioSource audio;
  private Quaternion startRotation;
  private bool _triggered;
  private void Awake() {
    audio = GetComponent<AudioSource>();
    startRotation = transform.localRotation;
  }

  void OnTriggerEnter(Collider other) {
    if (!_triggered) {
      StartCoroutine (TipMeOver ());
    }
  }

  IEnumerator TipMeOver() {
    _triggered = true;
    yield return new WaitForSeconds(1f);
    // The far pose is the resting pose plus 180 degrees of Euler Y, so the resting pose's X and Z
    // angles are kept.
    Quaternion endRotation = Quaternion.Euler(startRotation.eulerAngles + new Vector3(0, 180, 0));
    float startTime = Time.time;
    float endTime = startTime + 0.5f;
    audio.PlayOneShot(audio.clip, Preferences.getPreferenceValue<float>(Preferences.Key.SfxVolume));
    while (Time.time < endTime) {
      // The fraction runs from 0 toward 1 over the half second; for example, 0.25 s in gives 0.25
      // / 0.5 = 0.5, halfway through the swing.
      transform.localRotation = Quaternion.Lerp(startRotation, endRotation, (Time.time - startTime) / (endTime - startTime));
      yield return 0;
    }
    // The loop exits before the fraction reaches 1, so the rotation is snapped to the exact end
    // pose.
    transform.localRotation = endRotation;
    yield return new WaitForSeconds(1f);
    startTime = Time.time;
    endTime = startTime + 0.5f;
    audio.PlayOneShot(audio.clip, Preferences.getPreferenceValue<float>(Preferences.Key.SfxVolume));
    while (Time.time < endTime) {
      transform.localRotation = Quaternion.Lerp(endRotation, startRotation, (Time.time - startTime) / (endTime - startTime));
      yield return 0;
    }
    transform.localRotation = startRotation;
    _triggered = false;
  }

  /// <summary>
  /// Puts the bucket back in its resting pose and rearms the trigger before the pooled object is
  /// reused.
  /// </summary>
  public override void OnRecycled() {
    transform.localRotation = startRotation;
    _triggered = false;
  }
}
