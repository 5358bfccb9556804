// Stand-in for UnityEngine's Application (Unity engine), written for this project: only the log message event, raised for every Engine.Log. Not the real engine.
namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        static Application()
        {
            Engine.LogReceived += Raise;
            // A restart of the player forgets the handlers of the objects it destroyed.
            Engine.Resetting += () => logMessageReceived = null;
        }

        static void Raise(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null)
            {
                logMessageReceived(condition, stackTrace, type);
            }
        }
    }
}
