/*
 * Holds integer obstacle and hole positions set in the inspector and exposes its obstacle list
 * through an enumerable property.
 */
using UnityEngine;
using System.Collections.Generic;

public class Panel : MonoBehaviour {

  public int[] obstaclePositions;
  public int[] holePositions;

  private List<Obstacle> _obstacles;

  public IEnumerable<Obstacle> Obstacles {
    get {
      return _obstacles;
    }
  }

  public void AddObstacle(Obstacle obstacle) {

  }

  public void RemoveObstacles() {

  }

}
