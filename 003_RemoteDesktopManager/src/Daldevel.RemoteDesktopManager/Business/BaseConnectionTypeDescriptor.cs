using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class BaseConnectionTypeDescriptor : IConnectionTypeDescriptor
    {
        #region Constructors
        public BaseConnectionTypeDescriptor()
        {
        }

        /// <summary>
        /// A descriptor that only names the kind: for the entries that open no session (folders, credentials, documents, contacts).
        /// </summary>
        public BaseConnectionTypeDescriptor(ConnectionType connectionType)
        {
            this.ConnectionType = connectionType;
        }
        #endregion

        #region Properties
        public ConnectionType ConnectionType { get; protected set; }

        public virtual string[] Keywords => new string[0];

        public Managers.ImagePaletteType ImagePaletteType { get; protected set; } = Managers.ImagePaletteType.Full;

        public string Name { get; protected set; }

        public string SubType { get; protected set; }

        public bool SupportConnectionOverrides { get; protected set; }

        public bool SupportCredentialRepository { get; protected set; }

        public bool SupportCredentials { get; protected set; }

        public bool SupportEmbedded { get; protected set; }

        public bool SupportExternal { get; protected set; }

        public bool SupportHostRepository { get; protected set; }

        public bool SupportPAMCredential { get; protected set; }

        public bool SupportPrivateKey { get; protected set; }

        public string SvgName { get; protected set; }

        public virtual int TypeValue => (int)this.ConnectionType;
        #endregion

        #region Methods
        public virtual Daldevel.Drawing.Image GetLargeImage()
        {
            return Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgLargeImage(this.SvgName, this.ImagePaletteType);
        }

        public virtual string GetHost(Connection connection)
        {
            return null;
        }

        public virtual string GetHostDomain(Connection connection)
        {
            return null;
        }

        public virtual string GetHostPassword(Connection connection, bool resolving = true)
        {
            return null;
        }

        public virtual string GetHostUserName(Connection connection)
        {
            return null;
        }

        public virtual string GetParameter(Connection connection)
        {
            return null;
        }

        public virtual void SetHost(Connection connection, string host)
        {
        }

        public virtual void SetHostDomain(Connection connection, string domain)
        {
        }

        public virtual bool SetHostPassword(Connection connection, string password)
        {
            return false;
        }

        public virtual void SetHostUserName(Connection connection, string userName)
        {
        }
        #endregion

        #region Kind
        /// <summary>
        /// Gives the entry the kind that the descriptor stands for (a new entry chosen by this descriptor).
        /// </summary>
        public virtual void ApplyType(Connection connection)
        {
            connection.ConnectionType = this.ConnectionType;
        }
        #endregion
    }
}
