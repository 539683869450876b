using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class PasswordListItem
    {
        public string Description { get; set; }

        public string Host { get; set; }

        public int SortPriority { get; set; }

        public string User { get; set; }
    }
}
