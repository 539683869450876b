using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class SQLPermissionGrantEntity
    {
        public string DatabaseObject { get; set; }

        public string Permission { get; set; }

        public string ReverseStatement { get; set; }

        public string State { get; set; }

        public string Statement { get; set; }

        public string Username { get; set; }
    }
}
