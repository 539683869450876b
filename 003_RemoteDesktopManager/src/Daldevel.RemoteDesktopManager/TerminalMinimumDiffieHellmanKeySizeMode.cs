namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalMinimumDiffieHellmanKeySizeMode
    {
        SpecificValue,
    }
}
