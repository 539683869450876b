using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class AppleRemoteDesktopConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
    }
}
