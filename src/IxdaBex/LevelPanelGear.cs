/*
 * Turns a gear about its local Y axis with the Z position of its panel's upper neighbour: the
 * starting angle plus Z times factor, so Z 2 with factor 30 adds 60 degrees.
 */
using UnityEngine;

namespace IxdaBex {
  public class LevelPanelGear : MonoBehaviour {

    public float factor = 1.0f;
    private float startingRotation;
    private LevelPanel levelPanel;

    void Start() {
      startingRotation = transform.localRotation.eulerAngles.y;
      levelPanel = gameObject.GetComponentInParent<LevelPanel> ();
    }

    void Update() {
      if (levelPanel == null || levelPanel.panelAbove == null) {
        return;
      }
      transform.localRotation = Quaternion.Euler(0, startingRotation + levelPanel.panelAbove.transform.position.z * factor, 0);
    }
  }
}
