namespace Daldevel.RemoteDesktopManager.Business
{
    public enum SyncConnectionType
    {
        AmazonEC2,
    }
}
