/*
 * Sets the renderer's shared material from a list keyed by minimum quality level, and sets it
 * again each time the graphics preference changes.
 */
using UnityEngine;

public class MultiShader : MonoBehaviour
{
    [System.Serializable]
    public struct Level
    {
        public QualityLevel minLevel;
        public Material material;
    }

    public Level[] levels;

    private Renderer _renderer = null;

	private void Awake()
	{
        _renderer = GetComponent<Renderer>();
        // With no renderer or no levels, it disables itself before subscribing.
        if (_renderer == null || levels.Length == 0)
        {
            enabled = false;
            return;
        }

        IxdaBex.Common.Preferences.get(IxdaBex.Common.Preferences.Key.Graphics).OnChanged.AddListener(GfxChanged);
        GfxChanged();
	}

    private void OnDestroy()
    {
        IxdaBex.Common.Preferences.get(IxdaBex.Common.Preferences.Key.Graphics).OnChanged.RemoveListener(GfxChanged);
    }

    void GfxChanged()
    {
        _renderer.sharedMaterial = GetMaterialForLevel(QualitySettings.currentLevel);
    }

    /// <summary>
    /// Keeps the highest minLevel that is not above level, taking the later entry on ties; e.g.
    /// minLevels 0, 2, 4 at level 3 pick 2. Returns null if all are above.
    /// </summary>
    Material GetMaterialForLevel(QualityLevel level)
    {
        Material mat = null;
        QualityLevel minLevelSoFar = 0;
        foreach (Level l in levels)
        {
            if (l.minLevel < minLevelSoFar) continue; // Already found more specific entry

            if (l.minLevel <= level)
            {
                mat = l.material;
                minLevelSoFar = l.minLevel;
            }
        }

        return mat;
    }
}
