namespace Daldevel.RemoteDesktopManager
{
    public enum GroupConnectionType
    {
        GeneralMetaInfo,
    }
}
