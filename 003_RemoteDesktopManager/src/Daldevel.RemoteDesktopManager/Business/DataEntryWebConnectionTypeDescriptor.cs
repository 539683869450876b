using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataEntryWebConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
    {
        #region Constructors
        public DataEntryWebConnectionTypeDescriptor()
        {
            this.Name = "Web";
            this.DataEntryType = DataEntryConnectionType.WebBrowser;
            this.SvgName = "DataEntryWeb";
        }
        #endregion

        #region Methods
        /// <summary>
        /// A new web entry is a standalone one too: it keeps the user name, domain and password typed on its page.
        /// </summary>
        public override void ApplyType(Connection connection)
        {
            base.ApplyType(connection);
            connection.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo { DataEntryConnectionType = DataEntryConnectionType.StandaloneWeb });
        }
        #endregion
    }
}
