namespace TelroDor
{
    /// <summary>
    /// TBAudio ids passed to Game.PlaySound.
    /// </summary>
    public static class Sound
    {
        public const int Close = 5;
        public const int Achievemtn = 7;
    }
}
