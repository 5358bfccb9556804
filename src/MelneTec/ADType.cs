namespace MelneTec
{
    /// <summary>
    /// Where a rewarded ad is shown; the member name is sent with the ad events.
    /// </summary>
    public enum ADType
    {
        GetNext,
        Enhance,
        MultGet,
        Revive,
    }
}
