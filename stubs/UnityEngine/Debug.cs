// Stand-in for UnityEngine.Debug: log lines go to standard output and Engine.LogLines.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.WriteLog(message == null ? "Null" : message.ToString());
        }

        public static void LogError(object message)
        {
            Engine.WriteLog("Error: " + (message == null ? "Null" : message.ToString()));
        }
    }
}
