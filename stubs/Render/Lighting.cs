// Stands in for the engine's Light, ParticleSystem (its main module's start colour), ReflectionProbe
// and QualitySettings: values kept as set; nothing is lit, emitted or rendered.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class ReflectionProbe : Behaviour
    {
        public Texture customBakedTexture { get; set; }
    }

    public class ParticleSystem : Component
    {
        MinMaxGradient _startColor = new MinMaxGradient(Color.white, Color.white);

        /// <summary>A handle on this system's settings: changes through a copy of it reach the system.</summary>
        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public MinMaxGradient startColor { get => _system._startColor; set => _system._startColor = value; }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
        }
    }

    public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

    /// <summary>Six levels, 0 to 5, as the game's Graphics preference spans.</summary>
    public static class QualitySettings
    {
        const int LevelCount = 6;
        const int StartLevel = 3; // the level the game's Graphics preference starts at
        const float StartShadowDistance = 150f;
        static int _level = StartLevel;

        static QualitySettings() => StandIn.Host.OnReset += () => { _level = StartLevel; shadowDistance = StartShadowDistance; };

        public static float shadowDistance { get; set; } = StartShadowDistance;
        public static QualityLevel currentLevel => (QualityLevel)_level;
        public static int GetQualityLevel() => _level;
        /// <summary>An index out of range is clamped to the levels there are.</summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => _level = System.Math.Clamp(index, 0, LevelCount - 1);
    }
}
