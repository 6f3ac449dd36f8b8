// Stands in for the engine's Time: simulated by the host's frame step, never the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static double _time, _unscaledTime;   // summed in double so long runs keep frame-exact times
        internal static float _deltaTime, _unscaledDeltaTime, _timeScale = 1f, _fixedDeltaTime = 0.02f;
        internal static bool _inFixedStep;
        internal static int _frameCount;
        internal static void Reset() { _time = _unscaledTime = 0; _deltaTime = _unscaledDeltaTime = 0f; _timeScale = 1f; _fixedDeltaTime = 0.02f; _inFixedStep = false; _frameCount = 0; }

        public static float time => (float)_time;
        public static float deltaTime => _inFixedStep ? _fixedDeltaTime : _deltaTime;
        public static float unscaledTime => (float)_unscaledTime;
        public static float unscaledDeltaTime => _unscaledDeltaTime;
        public static float realtimeSinceStartup => (float)_unscaledTime;
        public static float timeScale { get => _timeScale; set => _timeScale = Math.Max(0f, value); }
        public static float fixedDeltaTime { get => _fixedDeltaTime; set => _fixedDeltaTime = Math.Max(0.0001f, value); }
    }
}
