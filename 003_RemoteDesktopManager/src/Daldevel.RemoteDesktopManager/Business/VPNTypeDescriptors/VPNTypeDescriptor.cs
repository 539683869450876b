namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class VPNTypeDescriptor
    {
    }
}
