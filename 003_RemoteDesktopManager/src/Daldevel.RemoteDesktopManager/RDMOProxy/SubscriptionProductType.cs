namespace Daldevel.RemoteDesktopManager.RDMOProxy
{
    public enum SubscriptionProductType
    {
        None
    }
}
