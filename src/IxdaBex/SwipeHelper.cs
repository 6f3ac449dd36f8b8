/*
 * Plays a one-shot swipe hint on a UI element. Starting half a swipe to the left, it slides right
 * and back along a sine curve over swipeTime seconds while its scale dips twice, then it destroys
 * its own GameObject.
 */
using UnityEngine;
using System.Collections;

namespace IxdaBex {
  public class SwipeHelper : MonoBehaviour {

    RectTransform trans;
    public float xMovement = 100.0f;
    public float zMovement = 0.4f;
    public float swipeTime = 0.5f;

    void Start () {
      trans = GetComponent<RectTransform>();
      StartCoroutine(helpAnimation());
    }

    IEnumerator helpAnimation() {
      float fromTime = Time.time;
      float toTime = fromTime + swipeTime;

      trans.localPosition += Vector3.left * xMovement * 0.5f;
      var startPos = trans.localPosition;
          
      yield return 0;
      while (Time.time < toTime) {
        // The angle runs from 0 to π, so at mid-swipe the offset peaks at xMovement and the scale
        // is back to 1. The scale term reaches its full zMovement shrink at a quarter and at three
        // quarters of the swipe.
        float angle = (Time.time - fromTime) / swipeTime * Mathf.PI;
        float xOffset = Mathf.Sin(angle) * xMovement;
        
        float scaleOffset = Mathf.Abs(Mathf.Sin(angle * 2f) * zMovement);
        trans.localPosition = new Vector3(startPos.x + xOffset, startPos.y, startPos.z);
        trans.localScale = Vector3.one * (1 - scaleOffset);

        yield return 0;
      }

      Destroy(gameObject);
    }
  }

}
