/*
 * A floating score label for a collected pickup. It shows "+points", rises 2 units per second
 * while fading until its Y reaches 6, and then returns to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using IxdaBex.Common;

public class PickupSignal : MonoBehaviour {
  public void SetPickup(IxdaBex.Pickup pickup) {
    TMP_Text text = GetComponentInChildren<TMP_Text>();
    if (text) {
      text.text = "+" + pickup.points;
    }
    StartCoroutine(flyAway());
  }

  IEnumerator flyAway() {
    TMP_Text text = GetComponentInChildren<TMP_Text>();
    MeshRenderer mesh =  GetComponentInChildren<MeshRenderer>();
    Color c = text ? text.color : mesh.sharedMaterial.color;
    Vector3 pos = transform.position;
    while (pos.y < 6) {
      pos.y += 2.0f * Time.deltaTime;
      transform.position = pos;
      // Alpha is 1 at y=2, 0.5 at y=4 and 0 at y=6; a start below 2 gives an alpha above 1.
      c.a = 1 - (pos.y - 2.0f) / 4.0f;
      if (text) {
        text.color = c; 
      }
      if (mesh) {
        // Renderer.material gives this instance its own copy, so the fade leaves other users of
        // the shared material unchanged.
        mesh.material.color = c;
      }
      yield return 0;
    }
    gameObject.ReturnToPool(0.1f);
  }
}
