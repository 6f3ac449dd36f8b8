/*
 * When anything enters the trigger, this takes a signal object from the pool and places it at the
 * pickup's position. It then detaches the signal to the scene root while keeping its world
 * placement, hands it this pickup for display, and hides the pickup itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IxdaBex.Common;

namespace IxdaBex {

  public class BonusPickup : Pickup {
    public GameObject signalObject;

    private void OnTriggerEnter(Collider other) {
      PickupSignal signal = signalObject.RetreiveFromPool(transform).GetComponent<PickupSignal>();
      signal.transform.position = transform.position;
      signal.transform.SetParent (null, true);
      signal.SetPickup (this);
      StartCoroutine(SetActiveLater(false, 0));
    }

    IEnumerator SetActiveLater(bool active, float delay) {
      yield return new WaitForSecondsRealtime (delay);
      gameObject.SetActive(active);
    }
  }
}
