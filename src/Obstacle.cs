/*
 * Base for pooled obstacles: a size class, level gate and drop rate for ObstacleLibrary, plus an
 * OnRecycled hook for subclasses.
 */
using UnityEngine;
using IxdaBex.Common;

[RequireComponent(typeof(Poolable))]
public class Obstacle : MonoBehaviour {
  
  public enum Type {
    Small = 0,
    Large = 1
  }

  public Type type;
  public int minLevel;
  [Range(0f, 1f)]
  public float dropRate = 1f;

  public virtual void OnRecycled() {  
  }
}
