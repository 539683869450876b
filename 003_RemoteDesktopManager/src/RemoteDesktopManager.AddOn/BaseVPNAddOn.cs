using System;
using Daldevel.Drawing;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The base class of the VPN add-ons: an add-on keeps its settings in one string of parameters
    /// and reads the host and credentials out of it.
    /// </summary>
    public abstract class BaseVPNAddOn : IVPNAddOn
    {
        #region Properties
        public abstract Guid AddOnID { get; }

        public virtual Image LargeImage => null;

        public abstract string Name { get; }

        public virtual Image SmallImage => null;

        public virtual bool SupportCredentials => false;

        public virtual string SvgName => null;
        #endregion

        #region Methods
        public abstract bool Close(string vpnName, string parameters);

        public virtual string GetDomain(string parameters)
        {
            return null;
        }

        public virtual string GetHost(string parameters)
        {
            return null;
        }

        public virtual string GetPassword(string parameters)
        {
            return null;
        }

        public virtual string GetUserName(string parameters)
        {
            return null;
        }

        public abstract VPNOpenResult Open(string parameters, string oneTimePassword);

        public virtual string SetDomain(string parameters, string domain)
        {
            return parameters;
        }

        public virtual string SetHost(string parameters, string host)
        {
            return parameters;
        }

        public virtual string SetPassword(string parameters, string password)
        {
            return parameters;
        }

        public virtual string SetUserName(string parameters, string userName)
        {
            return parameters;
        }
        #endregion
    }
}
