namespace Daldevel.RemoteDesktopManager
{
    public enum PasswordGeneratorMode
    {
        AdvancedMinCount
    }
}
