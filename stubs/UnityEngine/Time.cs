// Stand-in for UnityEngine's Time (Unity engine), written for this project: a fixed frame of Engine.FrameTime.
namespace UnityEngine
{
    public static class Time
    {
        internal static float timeScale = 1f;
        internal static double now;        // scaled game time in seconds
        internal static double realNow;    // unscaled time in seconds
        internal static int frames;

        public static float deltaTime
        {
            get { return Engine.FrameTime * timeScale; }
        }

        public static float fixedDeltaTime
        {
            get { return Engine.FrameTime; }
        }

        public static int frameCount
        {
            get { return frames; }
        }

        public static float time
        {
            get { return (float)now; }
        }
    }
}
