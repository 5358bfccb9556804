namespace TelroDor
{
    /// <summary>
    /// TBAudio ids of the player's sounds.
    /// </summary>
    public enum UISoundID
    {
        Dead = 11,
        PlayerHp = 12,
    }
}
