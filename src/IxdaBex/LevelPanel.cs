/*
 * A single track panel. It holds small-obstacle, large-obstacle and gap offsets, fills them with
 * pooled obstacles and pickups over several frames, and returns them to the pool on disassembly. A
 * mouse drag sets the Rigidbody's Z velocity of this panel, or of a neighbour when the panel is
 * blank, and mirrors it onto a linked panel. LevelBuilder sets the neighbour links and the link
 * between paired panels, and it calls isVisible to decide when to recycle.
 */
using UnityEngine;
using System.Collections;
using IxdaBex.Common;

namespace IxdaBex {

  public class LevelPanel : MonoBehaviour {
    
    public float[] smallObstaclePositions;
    public float[] largeObstaclePositions;
    public float[] gapPositions;

    /// <summary>
    /// Twelve slots each; entries are packed from index 0 because the index advances only on a
    /// non-null result, so disassembly can stop at the first null.
    /// </summary>
    private Obstacle[] _obstacles = new Obstacle[12];
    private Pickup[] _pickups = new Pickup[12];

    /// <summary>
    /// Shared by all panels: the one that got the latest mouse-down, and the only one whose drag
    /// events act.
    /// </summary>
    private static LevelPanel currentCapture;
    private Color baseColor;
    private MeshRenderer baseRenderer;
    public bool isBlank;
    private Vector3 lastMouseDownLocalPos;
    private Vector3 lastMouseDownWorldPos;

    public int minLevel;
    public int panelIndex;
    [Range(0f, 1f)]
    public float dropRate = 1f;
    private Rigidbody rb;

    private bool _allowUserInput = true;

    public LevelPanel panelAbove;
    public LevelPanel panelBelow;
    /// <summary>
    /// The panel that a drag moves; it is this panel unless a blank panel hands the drag to a
    /// neighbour.
    /// </summary>
    public LevelPanel panelCurrent;

    private LevelPanel _connectedPanel;

    private MaterialPropertyBlock _props;

    void OnDrawGizmos() {
      foreach (float f in smallObstaclePositions) {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube (transform.position + new Vector3 (0, 2, f), new Vector3 (3, 2, 3));
      }
      foreach (float f in largeObstaclePositions) {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube (transform.position + new Vector3 (0, 2, f), new Vector3 (3, 2, 6));
      }
      foreach (float f in gapPositions) {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(transform.position + new Vector3(0, 2, f), 1);
      }
    }

    public void AssemblePanel(ObstacleLibrary obstacles, PickupLibrary pickups, int level) {
      StartCoroutine (DoAssemblePanel(obstacles, pickups, level));
    }

    /// <summary>
    /// One placement per frame. With LevelBuilder's 90-degree Y rotation, a local X of -f lands at
    /// world Z +f, which matches where the gizmos draw.
    /// </summary>
    private IEnumerator DoAssemblePanel(ObstacleLibrary obstacles, PickupLibrary pickups, int level) {
      int obstacleIndex = 0;  
      foreach (float f in smallObstaclePositions) {
        _obstacles[obstacleIndex] = obstacles.GetObstacle(transform, new Vector3(-f, 1, 0), Obstacle.Type.Small, level);
        if (_obstacles[obstacleIndex] != null) {
          ++obstacleIndex;
        }
        yield return 0;
      }
      foreach (float f in largeObstaclePositions) {
        _obstacles[obstacleIndex] = obstacles.GetObstacle(transform, new Vector3(-f, 1, 0), Obstacle.Type.Large, level);
        if (_obstacles[obstacleIndex] != null) {
          ++obstacleIndex;
        }
        yield return 0;
      }
      int pickupIndex = 0;
      foreach (float f in gapPositions) {
        // Random.Range(0, 3) on ints yields 0, 1 or 2, so each gap gets a pickup attempt one time
        // in three, and a frame is yielded only on an attempt.
        if (Random.Range(0, 3) == 0) {
          _pickups[pickupIndex] = pickups.GetPickup(transform, new Vector3(-f, 2, 0), level);
          if (_pickups[pickupIndex] != null) {
            ++pickupIndex;
          }
          yield return 0;
        }
      }
    }

    public void DisassemblePanel(bool returnToPool) {
      StartCoroutine(DoDisassemblePanel(returnToPool));
    }

    private IEnumerator DoDisassemblePanel(bool returnToPool) {
      foreach (Obstacle obstacle in _obstacles) {
        if (obstacle == null) {
          break;
        }
        obstacle.OnRecycled();
        obstacle.gameObject.ReturnToPool();
      }
      foreach (Pickup pickup in _pickups) {
        if (pickup == null) {
          break;
        }
        pickup.gameObject.ReturnToPool();
      }
      // All twelve slots are cleared after the return, so the next assembly starts empty.
      for (int i = 0; i < _obstacles.Length; i++) {
        _obstacles[i] = null;
        _pickups[i] = null;
      }
      if (returnToPool) {
        gameObject.ReturnToPool();
        yield return 0;
      }
    }

    /// <summary>
    /// Keeps the link two-way: setting B on A also sets A on B, and null clears both sides.
    /// </summary>
    public LevelPanel ConnectedPanel {
      get {
        return _connectedPanel;
      }
      set {
        if (value != null) {
          value._connectedPanel = this;
          _connectedPanel = value;
        } else {
          if (_connectedPanel != null) {
            _connectedPanel._connectedPanel = null;
            _connectedPanel = null;
          } 
        }
      }
    }

    public bool isConnected {
      get {
        return _connectedPanel != null;
      }
    }

    private void Awake() {
      rb = GetComponent<Rigidbody>();
      panelCurrent = this;

      baseRenderer = GetComponent<MeshRenderer>();
      baseColor = baseRenderer.sharedMaterial.color;

      if (_props == null) {
        _props = new MaterialPropertyBlock();
        baseRenderer.SetPropertyBlock(_props);
      }
    }

    private void Start() {
      // A panel that is not under a LevelBuilder deactivates itself.
      if (GetComponentInParent<LevelBuilder> () == null) {
        gameObject.SetActive (false);
      }
    }

    private void OnEnable() {
      var levelBuilder = GetComponentInParent<LevelBuilder> ();
      if (levelBuilder != null) { 
        // Drag input is turned off in demo mode.
        _allowUserInput = !BallGameState.instance.DemoMode;
      }
    }

    public void setColor(Color color) {
      baseRenderer.GetPropertyBlock(_props);
      baseColor = color;
      // baseColor is assigned first, so the alpha comes from the new colour.
      _props.SetColor("_Color", new Color(color.r, color.g, color.b, baseColor.a));
      baseRenderer.SetPropertyBlock(_props);
    }

    public void setIntensity(float intensity) {
      // Intensity 0 gives full colour, 0.4 gives a factor of 0.4, and the alpha stays at
      // baseColor's.
      intensity = 1f - intensity * 1.5f;
      Color color = baseColor * intensity;
      baseRenderer.GetPropertyBlock(_props);
      _props.SetColor("_Color", new Color(color.r, color.g, color.b, baseColor.a));
      baseRenderer.SetPropertyBlock(_props);
    }

    private Vector3 getMousePosition() {
      Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
      RaycastHit hit;
      if (Physics.Raycast(ray, out hit)) {
        return hit.point;
      }
      // A NaN vector means that nothing was hit; OnMouseDrag tests for it.
      return new Vector3(float.NaN, float.NaN, float.NaN);
    }

    private void OnMouseDown() {
      if (!_allowUserInput) {
        return;
      }
      if (Time.timeScale == 0) {
        return;
      }
      currentCapture = this;
      lastMouseDownWorldPos = getMousePosition();
      lastMouseDownLocalPos = transform.InverseTransformPoint(lastMouseDownWorldPos);
      // A blank panel hands the drag to the neighbour on the side that was pressed: local z <= 0
      // picks above, otherwise below, falling back to whichever exists. The press point is then
      // re-expressed in that panel's space.
      if (isBlank) {
        panelCurrent = panelAbove != null ? panelAbove : panelBelow;
        if (lastMouseDownLocalPos.z <= 0 && panelAbove != null) {
          panelCurrent = panelAbove;
        } else {
          if (lastMouseDownLocalPos.z > 0 && panelBelow != null) {
            panelCurrent = panelBelow;
          }
        }
        lastMouseDownLocalPos = panelCurrent.transform.InverseTransformPoint(lastMouseDownWorldPos);
      }
    }

    private void OnMouseDrag() {
      if (!_allowUserInput) {
        return;
      }
      if (currentCapture != this) {
        return;
      }
      Vector3 worldPos = getMousePosition();
      if (float.IsNaN(worldPos.z)) {
        return;
      }
      Vector3 currentMousePos = panelCurrent.transform.InverseTransformPoint(worldPos);
      // The delta is measured from the press point, which is not updated during the drag. The
      // result works out to a new velocity of delta.x unless the clamp bites: with v=0 and
      // delta.x=6 the velocity becomes 6, but with v=10 and delta.x=-10 the 20 clamps to 15 and
      // the velocity becomes -5. Changes of 0.5 or less are ignored.
      Vector3 delta = (lastMouseDownLocalPos - currentMousePos) * 20;
      float zoomSpeed = (panelCurrent.rb.velocity.z - delta.x);
      zoomSpeed = Mathf.Clamp (zoomSpeed, -15, 15);
      float actualChange = panelCurrent.rb.velocity.z - zoomSpeed;
      if (!float.IsNaN(zoomSpeed) && Mathf.Abs(actualChange) > 0.5f) {
        Vector3 v = new Vector3 (0f, 0f, actualChange);
        panelCurrent.rb.velocity = v;
        if (panelCurrent._connectedPanel != null) {
          panelCurrent._connectedPanel.rb.velocity = -v;
        }
      }
    }

    /// <summary>
    /// While paused, every panel counts as visible, so nothing is recycled; otherwise the viewport
    /// Y must lie between -0.2 and 1.02.
    /// </summary>
    public bool isVisible() {
      if (Time.timeScale == 0) {
        return true;
      }
      Vector3 pos = Camera.main.WorldToViewportPoint(transform.position);
      return pos.y > -0.2f && pos.y < 1.02f;
    }
  }
}
