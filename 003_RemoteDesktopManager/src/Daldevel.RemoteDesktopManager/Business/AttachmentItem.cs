using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class AttachmentItem
    {
        public Guid ConnectionID { get; set; }

        public string Filename { get; set; }

        public Guid ID { get; set; } = Guid.NewGuid();

        public string Password { get; set; }

        public long Size { get; set; }

        public string Title { get; set; }
    }
}
