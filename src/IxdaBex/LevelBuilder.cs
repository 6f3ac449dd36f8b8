/*
 * Builds and scrolls an endless row of pooled level panels. ResetGame disassembles the current
 * panels, then lays out initialPanels new ones. addPanel picks each prefab by its index, tints the
 * panel from a shared colour texture, fills it with obstacles and pickups, and places it along X.
 * Each frame Update recycles the oldest panel once it leaves the view and rebuilds the neighbour
 * links. It also pulses the first fixed panel with the audio level, and in demo mode it steers the
 * player and the panels ahead so that a gap lines up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IxdaBex.Common;

namespace IxdaBex {

  public class LevelBuilder : MonoBehaviour {
    /// <summary>
    /// Copied from the game state on each reset; it turns on the autopilot block at the end of
    /// Update.
    /// </summary>
    private bool IsDemoMode = false;
    public List<LevelPanel> fixedPanels;
    public ObstacleLibrary obstacleLibrary;
    public PickupLibrary pickupLibrary;
    public int initialPanels = 20;

    /// <summary>
    /// Live panels in placement order; the front is the oldest, and it is the only one Update tests
    /// for leaving view.
    /// </summary>
    private readonly Queue<LevelPanel> currentPanels = new Queue<LevelPanel>();
    /// <summary>
    /// The most recent randomly picked panel, which a later panel may be linked to across a joiner.
    /// </summary>
    private LevelPanel _lastPanel;
    /// <summary>
    /// Index into panelPrefabs of the last random pick, or -1 for none; a random draw may not
    /// repeat it.
    /// </summary>
    private int _lastPanelId = -1;
    /// <summary>
    /// Count of panels placed since the reset; it serves as the next panel's index for prefab
    /// choice, tile colour, X position and difficulty level.
    /// </summary>
    private int _levelSize = 0;
    [Range(0, 20)]
    public int maxOffset;
    public List<LevelPanel> panelPrefabs;
    public LevelPanel emptyPanel;
    public LevelPanel joinerPanel;

    private Gradient _tileColors;
    private BallGamePlayer _player;

    private Texture2D _tileTex;

	  private void Start () {
      obstacleLibrary.Awake();
      pickupLibrary.Awake();
      ResetGame ();
    }

    public void ResetGame () {
      
      _player = transform.parent.GetComponentInChildren<BallGamePlayer> ();

      // The gradient and its texture are built once and kept across resets.
      if (_tileColors == null) {
        _tileColors = new Gradient ();
        GradientColorKey[] colorKey = new GradientColorKey[6];
        colorKey [0] = new GradientColorKey(rgb(95, 84, 73), 0.0f);
        colorKey [1] = new GradientColorKey(rgb(186, 168, 152), 0.2f);
        colorKey [2] = new GradientColorKey(rgb(138, 141, 145), 0.4f);
        colorKey [3] = new GradientColorKey(rgb(198, 202, 83), 0.6f);
        colorKey [4] = new GradientColorKey(rgb(175, 201, 126), 0.8f);
        colorKey [5] = new GradientColorKey(rgb(95, 84, 73), 1.0f);
        GradientAlphaKey[] alphaKey = new GradientAlphaKey[2];
        alphaKey[0] = new GradientAlphaKey(1.0f, 0.0f );
        alphaKey[1] = new GradientAlphaKey(1.0f, 1.0f );
        _tileColors.SetKeys(colorKey, alphaKey);

        _tileTex = new Texture2D(32, 32, TextureFormat.ARGB32, false);
        for (int r = 0; r < 32; r++) {
          for (int c = 0; c < 32; c++) {
            // Integer division splits the 32x32 texture into 4x4-pixel cells, 8 per row and 64 in
            // all, and each cell takes the gradient at cellIndex/64; for example, pixel (c=13,
            // r=9) is in cell 3 + 2*8 = 19 and samples 19/64, about 0.297.
            float pct = (c / 4 + r / 4 * 8) / 64f;
            _tileTex.SetPixel(c, r, _tileColors.Evaluate(pct)); 
          }
        }
        _tileTex.Apply();
      }

      IsDemoMode = BallGameState.instance.DemoMode;

      // Old panels go back to the pool before the counters reset, so the rebuild starts again at
      // index 0 and replays the fixed panels.
      foreach (LevelPanel panel in currentPanels) {
        panel.DisassemblePanel(true);
      }
    
      currentPanels.Clear();
      _levelSize = 0;
      _lastPanelId = -1;
      _lastPanel = null;
      for (int i = 0; i < initialPanels; i++) {
        addPanel();
      }
    }

    /// <summary>
    /// Converts 0-255 channels into Unity's 0-1 range; alpha stays at its default of 1.
    /// </summary>
    private Color rgb(int r, int g, int b) {
      return new Color(r / 255f, g / 255f, b / 255f);
    }

    private void addPanel() {
      GameObject prefab = null;
      int prefabIndex = -1;
      bool addingJoiner = false;
      // Choice by index: with 3 fixed panels, indexes 0-2 use them; with a joiner set, an index
      // above 50 that is a multiple of 4 (such as 52) uses it; any other even index is empty and
      // any other odd index is drawn at random.
      if (_levelSize < fixedPanels.Count) {
        prefab = fixedPanels [_levelSize].gameObject;
      } else if (joinerPanel != null && _levelSize > 50 && _levelSize % 4 == 0) {
        prefab = joinerPanel.gameObject;
        addingJoiner = true;
      } else if (_levelSize % 2 == 0) {
        prefab = emptyPanel.gameObject;
      } else {
        prefabIndex = _lastPanelId;
        LevelPanel prefabLevelPanel = null;
        // Seeding with _lastPanelId forces at least one draw; a draw that repeats the last pick,
        // is below its minLevel or fails its drop-rate roll is set back to _lastPanelId to draw
        // again. With one prefab, the first draw is kept.
        while (prefabIndex == _lastPanelId) {
          prefabIndex = Random.Range (0, panelPrefabs.Count);
          if (panelPrefabs.Count <= 1) {
            break;
          }
          prefabLevelPanel = panelPrefabs [prefabIndex];
          if (prefabLevelPanel.minLevel > _levelSize || (prefabLevelPanel.dropRate < 1f && Random.Range(0f, 1f) > prefabLevelPanel.dropRate)) {
            prefabIndex = _lastPanelId;
            continue;
          }
        }
        prefab = panelPrefabs [prefabIndex].gameObject;
      }

      LevelPanel panel = prefab.RetreiveFromPool(transform).GetComponent<LevelPanel> (); 
      Vector2 tilePos;
      MeshFilter mf;
      if (!addingJoiner) {
        // UV at the centre of cell (index mod 8, index / 8) of the tile texture, so the whole
        // panel shows one flat colour; for example, index 19 gives (3.5/8, 2.5/8) = (0.4375,
        // 0.3125), which is cell 19 of the grid built above.
        tilePos = new Vector2((_levelSize % 8 + 0.5f)/8, (_levelSize / 8 + 0.5f)/8);
        mf = panel.GetComponent<MeshFilter>();
        // MeshFilter.mesh gives this panel its own mesh instance, so rewriting its UVs leaves
        // other panels from the same prefab unchanged.
        Vector2[] uvs = mf.mesh.uv;
        for (int i = 0; i < uvs.Length ; i++) {
          uvs [i] = tilePos;
        }
        mf.mesh.uv = uvs;
        // The material is shared, so the texture is assigned only when it differs.
        if (panel.GetComponent<MeshRenderer>().sharedMaterial.mainTexture != _tileTex) {
          panel.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = _tileTex;
        } 
      }

      // Only indexes greater than fixedPanels.Count get obstacles and pickups, and the index
      // doubles as the level for the libraries' minLevel checks; with 3 fixed panels, indexes 0 to
      // 3 stay bare.
      if (_levelSize > fixedPanels.Count) {
        panel.AssemblePanel(obstacleLibrary, pickupLibrary, _levelSize);
      }

      if (panel == null) {
        Debug.Log ("panel is null");
      }

      // Panels are spaced 3.04 apart on X and shifted by the player's world offset. The Z offset
      // comes from the int overload of Random.Range, so maxOffset 3 gives -3 to 2, and 0 gives 0.
      panel.transform.localPosition = new Vector3(_levelSize * 3.04f - BallGamePlayer.inst.WorldOffset, 0f, Random.Range(-maxOffset, maxOffset));
      panel.transform.localRotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
      panel.transform.localScale = Vector3.one;

      // Clears any link left from the pooled object's earlier use; the setter also clears the
      // partner's back link.
      panel.ConnectedPanel = null;
      panel.gameObject.SetActive(true);
      // When the previous index was a joiner slot, this panel links back to the last random pick
      // unless that panel is already linked. For example, the random panels at 51 and 53 get
      // linked across the joiner at 52.
      if (joinerPanel != null && _levelSize > 50 && (_levelSize - 1) % 4 == 0 && !_lastPanel.isConnected) {
        _lastPanel.ConnectedPanel = panel;
      }

      currentPanels.Enqueue (panel);
      // Only random picks update the tracking; fixed, joiner and empty panels leave it as it was.
      if (prefabIndex != -1) {
        _lastPanelId = prefabIndex;
        _lastPanel = panel;
      }
      _levelSize++;
    }

    /// <summary>
    /// Cycles through the gradient every 50 indexes; for example, 75 maps to 0.5.
    /// </summary>
    private Color getColor(int index) {
      return _tileColors.Evaluate (Mathf.Repeat (index / 50.0f, 1));
    }

    public int numPanels = 0;

    private void Update() {
      numPanels = currentPanels.Count;
      if (numPanels == 0) {
        return;
      }
      // Only the front is tested, so at most one panel is recycled per frame; its replacement is
      // added before the old one is disassembled and pooled.
      if (!currentPanels.Peek().isVisible()) {
        LevelPanel oldPanel = currentPanels.Dequeue();
        addPanel();
        oldPanel.DisassemblePanel(true);
      }

      bool optionPulse = Preferences.getPreferenceValue<bool>(Preferences.Key.VisibleBeat);
      float currentIntensity = 1.0f;
      if (optionPulse) {
        currentIntensity = AudioLevelListener.getVolume();
      }

      // Walks the queue from oldest to newest, so each panel's panelBelow becomes the next newer
      // panel and its panelAbove the older one before it.
      LevelPanel lastPanel = null;
      foreach (LevelPanel panel in currentPanels) {
        if (lastPanel != null) {
          lastPanel.panelBelow = panel;
          panel.panelAbove = lastPanel;
        }
        lastPanel = panel;
      }

      if (optionPulse) {
        // Louder audio gives a darker tint: volume 0 gives grey 0.8, and volume 0.4 gives 0.2.
        float i = 0.8f - currentIntensity * 1.5f;
        fixedPanels[0].GetComponent<MeshRenderer>().sharedMaterial.color = new Color(i, i, i, 0.5f);
      }

      if (IsDemoMode) {
        Vector3 playerPos = _player.transform.localPosition;
        // Pushes the player back toward z = 0 once it drifts more than 1 unit; z = 2 applies (0,
        // 0, -10).
        if (Mathf.Abs(playerPos.z) > 1.0f) {
          _player.RigidBody.AddForce(Vector3.back * playerPos.z * 5f);
        }

        foreach (LevelPanel panel in currentPanels) {
          // Only non-blank panels lying between the player and 6 units ahead on X are considered.
          if (panel.isBlank || panel.transform.position.x < _player.transform.position.x || panel.transform.position.x > _player.transform.position.x + 6.0f) {
            continue;
          }
          float distance = 999.0f;
          int i = 0;
          // The pre-increment makes i equal 1 for the first gap, so the 1st, 3rd and later odd
          // entries are kept. The 999 seed makes the first kept gap win, and then the gap whose
          // world Z is nearest the player wins.
          foreach (float gap in panel.gapPositions) {
            if (++i % 2 == 0) {
              continue;
            }
            float testDistance = panel.transform.position.z + gap;
            if (Mathf.Abs(testDistance - _player.transform.position.z) < Mathf.Abs(panel.transform.position.z + distance - _player.transform.position.z)) {
              distance = gap;
            }
          }
          // If the chosen gap is more than 0.05 off the player's Z, the panel slides toward
          // alignment at a lerp rate of 5 * deltaTime. The break means only one panel moves per
          // frame.
          if (Mathf.Abs(panel.transform.position.z - (_player.transform.position.z - distance)) > 0.05) {
            Vector3 p = panel.transform.position;
            p.z = Mathf.Lerp(p.z, _player.transform.position.z - distance, Time.deltaTime * 5.0f);
            if (panel.ConnectedPanel != null) {
              // A panel further along X than its partner, while that partner is still ahead of the
              // player's X minus 2, is left unmoved.
              if (panel.transform.position.x > panel.ConnectedPanel.transform.position.x) {
                if (panel.ConnectedPanel.transform.position.x > _player.transform.position.x - 2.0f) {
                  break;
                }
              }
              // The partner moves by the same amount in the opposite direction, which mirrors the
              // opposite velocity that a drag gives it.
              panel.ConnectedPanel.transform.position -= Vector3.forward * (p.z - panel.transform.position.z);
            }
            panel.transform.position = p;
            break;
          }
        }
      }
    }
  }
}
