namespace Daldevel.RemoteDesktopManager
{
    public enum AwsHostType
    {
        Default,
    }
}
