namespace TelroDor
{
    public static class TimeUtils
    {
        /// <summary>
        /// Formats seconds as "mm:ss"; fractions are dropped, so 59.9 shows as 00:59 and 125 as
        /// 02:05. Minutes keep counting past 99.
        /// </summary>
        public static string FormatTime(float seconds)
        {
            int total = seconds > 0 ? (int)seconds : 0;
            int minutes = total / 60;
            int secs = total % 60;
            return minutes.ToString("00") + ":" + secs.ToString("00");
        }
    }
}
