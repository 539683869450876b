using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DocumentTypeDescriptor : BaseConnectionTypeDescriptor
    {
    }
}
