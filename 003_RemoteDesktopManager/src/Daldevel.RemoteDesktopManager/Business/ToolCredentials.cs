using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The credentials that a tool of an entry (iLO, Spiceworks ...) uses: the credential entry it is linked to.
    /// </summary>
    [Serializable]
    public class ToolCredentials
    {
        public string CredentialConnectionID { get; set; }
    }
}
