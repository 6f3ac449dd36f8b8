// Stands in for the engine's Debug: log lines go to standard error and are kept in Host.Log.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => StandIn.Host.WriteLog("Log", message);
        public static void Log(object message, Object context) => StandIn.Host.WriteLog("Log", message);
        public static void LogError(object message) => StandIn.Host.WriteLog("Error", message);
        public static void LogError(object message, Object context) => StandIn.Host.WriteLog("Error", message);
    }
}
