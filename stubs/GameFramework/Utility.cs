// Stand-in for Game Framework's Utility helpers (random numbers, text formatting), written for this project.
namespace GameFramework
{
    public static class Utility
    {
        public static class Random
        {
            private static readonly System.Random s_Random = new System.Random();

            /// <summary>A number from min (included) to max (excluded).</summary>
            public static int GetRandom(int minValue, int maxValue)
            {
                return s_Random.Next(minValue, maxValue);
            }
        }

        public static class Text
        {
            public static string Format<T>(string format, T arg)
            {
                return string.Format(format, arg);
            }
        }
    }
}
