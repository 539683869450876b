using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataSourceUserSettings
    {
        public string BitwardenCustomUrl { get; set; }

        public string BitwardenPassword { get; set; }

        public string BitwardenUsername { get; set; }

        public string OnePasswordPassword { get; set; }

        public string OnePasswordSecretKey { get; set; }

        public string OnePasswordUsername { get; set; }

        public string SecretServerUsername { get; set; }
    }
}
