namespace Daldevel.RemoteDesktopManager
{
    public enum SolroTiarkApiVersion
    {
        Unknown,
        Automatic,
        Default,
        Legacy,
        Version91,
        V10_2,
        Version10_8_01,
        V11_1,
        V12_1,
        v10
    }
}
