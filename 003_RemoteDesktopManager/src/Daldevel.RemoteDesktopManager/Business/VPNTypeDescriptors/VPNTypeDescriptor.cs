using Daldevel.RemoteDesktopManager.Business.VPNOpeners;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// A kind of VPN that an entry can open before its session: its name, its image, what it supports,
    /// and where its host and credentials are kept in the entry.
    /// </summary>
    public abstract class VPNTypeDescriptor
    {
        #region Constructors
        protected VPNTypeDescriptor(string name, string svgName)
        {
            this.Name = name;
            this.SvgName = svgName;
        }
        #endregion

        #region Properties
        public abstract VPNApplication Application { get; }

        public virtual string ApplicationSubType => null;

        public VPNTypeCategory Category { get; protected set; }

        public virtual Daldevel.Drawing.Image DefaultLargeImage => null;

        public virtual Daldevel.Drawing.Image DefaultSmallImage => null;

        public virtual bool Existing => false;

        public bool IsAddOn { get; protected set; }

        public bool IsEmbeddedOnly { get; protected set; }

        public string Name { get; }

        public virtual bool SupportCredentials => false;

        public virtual bool SupportDynamicPort => false;

        public bool SupportHostRepository { get; protected set; }

        public virtual bool SupportVPNClose => true;

        public virtual bool SupportVPNOpen => true;

        public string SvgName { get; protected set; }
        #endregion

        #region Methods
        public virtual VPNOpener CreateOpener()
        {
            return new VPNOpener(this);
        }

        public virtual string GetDomain(Connection connection)
        {
            return connection?.VPN.Domain;
        }

        public virtual string GetHost(Connection connection)
        {
            return connection?.VPN.Name;
        }

        public virtual OpenedConnection[] GetOpenedConnections()
        {
            return new OpenedConnection[0];
        }

        public virtual string GetPassword(Connection connection)
        {
            return connection?.VPN.Password;
        }

        public virtual string GetUserName(Connection connection)
        {
            return connection?.VPN.UserName;
        }

        public virtual bool IsConnectionSupported(Connection connection)
        {
            return connection != null;
        }

        public virtual void SetDomain(Connection connection, string domain)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.Domain = domain;
        }

        public virtual void SetDynamicPort(Connection vpn, int port)
        {
        }

        public virtual void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.Name = host;
        }

        public virtual void SetPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.Password = password;
        }

        public virtual void SetUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.UserName = userName;
        }

        protected virtual bool IsOpened(VPNConnection vpn)
        {
            return false;
        }
        #endregion
    }
}
