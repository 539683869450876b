using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class PasswordListItem
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();

        public string Password { get; set; }

        public string Description { get; set; }

        public string Host { get; set; }

        public int SortPriority { get; set; }

        public string User { get; set; }
    }
}
