// Stands in for the engine's immediate drawing: GUI (colour, depth, DrawTexture) and Gizmos.
// Nothing is drawn; each draw is kept in the host's lists for a test to see.
namespace UnityEngine
{
    public enum ScaleMode { StretchToFill }

    public static class GUI
    {
        static GUI() => StandIn.Host.OnReset += () => { color = Color.white; depth = 0; };

        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) =>
            StandIn.Host.GuiDraws.Add((position, image, color, depth));
    }

    public static class Gizmos
    {
        static Gizmos() => StandIn.Host.OnReset += () => color = Color.white;

        public static Color color { get; set; } = Color.white;

        public static void DrawWireCube(Vector3 center, Vector3 size) =>
            StandIn.Host.GizmoDraws.Add(("WireCube", center, size, color));

        public static void DrawSphere(Vector3 center, float radius) =>
            StandIn.Host.GizmoDraws.Add(("Sphere", center, new Vector3(radius, radius, radius), color));
    }
}
