/*
 * An asset of pickup prefabs that hands out random pooled instances. Awake copies the non-null
 * entries into a working array and logs an error for each null. GetPickup draws from that array
 * until a pick passes the level gate and the drop-rate roll, then spawns it from the pool under
 * the parent at the given local position.
 */
using UnityEngine;
using System.Collections.Generic;
using IxdaBex.Common;

[CreateAssetMenu(fileName="PickupLibrary", menuName="Slidey Ball/Pickup Library", order=1)]
public class PickupLibrary : ScriptableObject {

  public IxdaBex.Pickup[] pickups;
  private IxdaBex.Pickup[] adjustedPickups;

  public void Awake() {
    List<IxdaBex.Pickup> pickupList = new List<IxdaBex.Pickup>();
    foreach (IxdaBex.Pickup pickup in pickups) {
      if (pickup == null) {
        Debug.LogError("Null pickup in library!");
        continue;
      }
      pickupList.Add(pickup);
    }
    adjustedPickups = pickupList.ToArray();
  }

  private IxdaBex.Pickup[] GetLibrary() {
    // The array is rebuilt when it is null or empty, so the library works even if Awake has not
    // run.
    if (adjustedPickups == null || adjustedPickups.Length == 0) {
      Awake();
    }
    return adjustedPickups;
  }
  public IxdaBex.Pickup GetPickup(Transform parent, Vector3 position, int level) {
    IxdaBex.Pickup[] lib = GetLibrary();
    IxdaBex.Pickup o = null;
    // Rerolls until the pick meets minLevel and its dropRate; null when nothing can qualify.
    if (!System.Array.Exists(lib, x => level >= x.minLevel && x.dropRate > 0f)) {
      return null;
    }
    while (o == null) {
      o = lib[Random.Range(0, lib.Length)];
      if (level < o.minLevel) {
        o = null;
        continue;
      }
      // A rate of 0.25 survives about a quarter of its draws; a rate of 1 skips the roll.
      if (o.dropRate < 1.0f && o.dropRate < Random.Range(0, 1.0f)) {
        o = null;
        continue;
      }
    }
    o = o.RetreiveFromPool(parent).GetComponent<IxdaBex.Pickup>();
    o.transform.localPosition = position;
    return o;
  }
}
