namespace Daldevel.RemoteDesktopManager
{
    public enum SecretServerVersion
    {
        SS_10_2,
        SS_10_3,
        SS_10_4,
        SS_10_5,
        SS_10_6,
        SS_10_8_OR_GREATER
    }
}
