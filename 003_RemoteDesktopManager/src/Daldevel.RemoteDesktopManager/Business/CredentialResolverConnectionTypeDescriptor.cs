using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The type descriptor of a credential entry: the kind of credential resolver it holds.
    /// </summary>
    [Serializable]
    public class CredentialResolverConnectionTypeDescriptor : BaseConnectionTypeDescriptor
    {
        #region Constructors
        public CredentialResolverConnectionTypeDescriptor()
        {
            this.ConnectionType = ConnectionType.Credential;
        }
        #endregion

        #region Properties
        public CredentialResolverConnectionType CredentialType { get; protected set; }

        public override int TypeValue => (int)this.CredentialType;
        #endregion

        #region Methods
        public static CredentialResolverConnectionType ToCredentialResolverConnectionType(int typeValue)
        {
            return (CredentialResolverConnectionType)typeValue;
        }
        #endregion

        public bool SupportCopyCredentials { get; protected set; } = true;

        public override void ApplyType(Connection connection)
        {
            base.ApplyType(connection);
            connection.Credentials.CredentialType = this.CredentialType;
            connection.Credentials.ConnectionSubType = this.SubType;
        }
    }
}
