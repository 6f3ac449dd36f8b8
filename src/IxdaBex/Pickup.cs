/*
 * A pooled collectible whose level gate, drop rate, kind, points and sound describe it to the code
 * that spawns it. zoomTo moves it toward a screen point over a set time, then hides it and
 * restores its local position.
 */
using UnityEngine;
using System.Collections;
using IxdaBex.Common;

namespace IxdaBex {

  [RequireComponent(typeof(Poolable))]
  public class Pickup : MonoBehaviour {
    public enum Type {
      Coin = 0,
      PowerUp = 1,
      SpeedZone = 2
    }

    public int minLevel;
    public int points;
    public AudioClip PickupSound;
    public Type type;
    [Range(0f, 1f)]
    public float dropRate = 1f;

    public void zoomTo(Vector3 screenCoords, float time) {
      StartCoroutine (doZoomTo (screenCoords, time));
    }

    IEnumerator doZoomTo(Vector3 screenCoords, float time) {
      Vector3 originalPosition = transform.localPosition;
      float startTime = Time.time;
      while (Time.time < startTime + time) {
        yield return null;
        // The screen point is converted every frame, so the target follows the camera, with
        // screenCoords.z as its distance from the camera. Each step lerps from the current
        // position, so it closes in faster than a straight timed move.
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenCoords);
        // The lerp factor grows with the share of time elapsed.
        transform.position = Vector3.Lerp(transform.position, worldPos, (Time.time - startTime) / time);
      }
      // Restoring the local position lets a reused instance start from where it was placed.
      gameObject.SetActive(false);
      transform.localPosition = originalPosition;
    }
  }
}
