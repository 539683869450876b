namespace Daldevel.RemoteDesktopManager.RDMOProxy
{
    public enum RDMOSubscriptionType
    {
        None
    }
}
