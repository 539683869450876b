using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ConnectionTypeDescriptor : BaseConnectionTypeDescriptor
    {
        #region Constructors
        public ConnectionTypeDescriptor()
        {
        }

        public ConnectionTypeDescriptor(string name, ConnectionType connectionType, string svgName)
        {
            this.Name = name;
            this.ConnectionType = connectionType;
            this.SvgName = svgName;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gives the entry the detail (sub-kind) of this type that was chosen, if any.
        /// </summary>
        public virtual void ApplySubTemplate(Connection connection, string subTemplateName)
        {
            if (!string.IsNullOrEmpty(subTemplateName))
            {
                connection.ConnectionSubType = subTemplateName;
            }
        }
        #endregion

        public bool SupportReconnectEmbedded { get; protected set; }
    }
}
