using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    public class AttachmentHistoryEntity
    {
    }
}
