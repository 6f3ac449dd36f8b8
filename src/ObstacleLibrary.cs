/*
 * An asset listing obstacle prefabs that sorts them by size class and hands out random pooled
 * instances. Awake splits the list into small and large arrays and skips null entries with an
 * error. GetObstacle draws from the array for the requested size, rejecting picks whose minLevel
 * exceeds the level or that fail a drop-rate roll, then spawns the survivor from the pool under
 * the parent at the given local position.
 */
using UnityEngine;
using IxdaBex.Common;
using System.Collections.Generic;

[CreateAssetMenu(fileName="ObstacleLibrary", menuName="Slidey Ball/Obstacle Library", order=1)]
public class ObstacleLibrary : ScriptableObject {

  public Obstacle[] obstacles;
  private Obstacle[] smallObstacles;
  private Obstacle[] largeObstacles;

  public void Awake() {
    List<Obstacle> smallList = new List<Obstacle>();
    List<Obstacle> largeList = new List<Obstacle>();
    foreach (Obstacle obstacle in obstacles) {
      if (obstacle == null) {
        Debug.LogError("Null obstacle in library!");
        continue;
      }
      if (obstacle.type == Obstacle.Type.Small) {
        smallList.Add(obstacle);
      } else {
        largeList.Add(obstacle);
      }
    }
    smallObstacles = smallList.ToArray();
    largeObstacles = largeList.ToArray();
    Debug.Log("Small: " + smallObstacles.Length);
    Debug.Log("Large: " + largeObstacles.Length);
  }

  private Obstacle[] GetLibraryForType(Obstacle.Type type) {
    // The split is rebuilt when the small array is null or empty, so a library used before Awake
    // still works; with no small obstacles at all, it is rebuilt on every call.
    if (smallObstacles == null || smallObstacles.Length == 0) {
      Awake();
    }
    return type == Obstacle.Type.Small ? smallObstacles : largeObstacles;
  }
  public Obstacle GetObstacle(Transform parent, Vector3 position, Obstacle.Type type, int level) {
    Obstacle o = null;
    Obstacle[] lib = GetLibraryForType(type);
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
      // A rate of 0.3 survives when the random float is 0.3 or less, about 30 percent of draws; a
      // rate of 1 skips the roll.
      if (o.dropRate < 1.0f && o.dropRate < Random.Range(0, 1.0f)) {
        o = null;
        continue;
      }
    }
    o = o.RetreiveFromPool(parent).GetComponent<Obstacle>();
    o.transform.localPosition = position;
    return o;
  }
}
