// Stand-in for UnityEngine's Debug and LogType (Unity engine), written for this project: logs go through Engine.Log.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Log(LogType.Log, message == null ? "Null" : message.ToString());
        }

        public static void LogError(object message)
        {
            Engine.Log(LogType.Error, message == null ? "Null" : message.ToString());
        }
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
