using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class VNCConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
    }
}
