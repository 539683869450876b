namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How long a temporary access lasts.
    /// </summary>
    public enum TemporaryAccessDurationLength
    {
        ThirtyMinutes,
        Hour,
        ThreeHours,
        Day,
        ThreeDays,
        Week
    }
}
