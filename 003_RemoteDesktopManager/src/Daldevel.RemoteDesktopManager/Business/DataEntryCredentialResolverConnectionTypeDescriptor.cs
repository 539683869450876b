using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The type descriptor of a credential entry whose credentials come from the entry that uses it, a data entry.
    /// </summary>
    [Serializable]
    public class DataEntryCredentialResolverConnectionTypeDescriptor : CredentialResolverConnectionTypeDescriptor
    {
        #region Constructors
        public DataEntryCredentialResolverConnectionTypeDescriptor()
        {
            this.Name = "Data entry";
            this.ConnectionType = ConnectionType.Credential;
            this.SvgName = "CredentialDataEntry";
            this.CredentialType = CredentialResolverConnectionType.DataEntry;
        }
        #endregion
    }
}
