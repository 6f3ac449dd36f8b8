// Stands in for the engine's Canvas and the UI CanvasScaler: a root canvas's rectangle comes from the Screen and its scaler.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public float planeDistance { get; set; } = 100f;
        public Camera worldCamera { get; set; }

        /// Screen pixels per canvas unit, from the CanvasScaler when it scales with the screen size.
        internal float ScaleFactor()
        {
            var s = _gameObject.GetComponent<UI.CanvasScaler>();
            if (s == null || !s.enabled || s.uiScaleMode != UI.CanvasScaler.ScaleMode.ScaleWithScreenSize) return 1f;
            float w = Screen.width / s.referenceResolution.x, h = Screen.height / s.referenceResolution.y;
            switch (s.screenMatchMode)
            {
                case UI.CanvasScaler.ScreenMatchMode.Expand: return Math.Min(w, h);
                case UI.CanvasScaler.ScreenMatchMode.Shrink: return Math.Max(w, h);
                default:
                    float lw = MathF.Log2(w), lh = MathF.Log2(h);
                    return MathF.Pow(2f, lw + (lh - lw) * s.matchWidthOrHeight);
            }
        }

        /// The canvases' layout, before rendering: each active rectangle under a canvas that is new to the layout
        /// or has changed size gets OnRectTransformDimensionsChange.
        internal static void LayOut()
        {
            foreach (var root in Engine.AllLoadedRoots().ToArray())
                foreach (var rt in root.GetComponentsInChildren<RectTransform>())
                {
                    if (rt.GetComponentInParent<Canvas>() == null) continue;
                    var size = rt.rect.size;
                    if (rt._laidOut == size) continue;
                    rt._laidOut = size;
                    Engine.SendTo(rt._gameObject, "OnRectTransformDimensionsChange", null);
                }
        }

        /// A screen-space canvas with no canvas above it is sized to the screen in its own units.
        internal static void DriveRoot(RectTransform rt)
        {
            var go = rt._gameObject;
            if (go == null) return;
            var c = go.GetComponent<Canvas>();
            if (c == null || c.renderMode == RenderMode.WorldSpace) return;
            for (var p = rt._parent; p != null; p = p._parent) if (p._gameObject.GetComponent(typeof(Canvas)) != null) return;
            float k = c.ScaleFactor();
            rt._anchorMin = rt._anchorMax = Vector2.zero;
            rt._pivot = new Vector2(0.5f, 0.5f);
            rt._sizeDelta = new Vector2(Screen.width / k, Screen.height / k);
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public sealed class CanvasScaler : Behaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode { get; set; }
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }
}
