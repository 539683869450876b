using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataEntryConnectionTypeDescriptor : BaseConnectionTypeDescriptor
    {
        #region Constructors
        public DataEntryConnectionTypeDescriptor()
        {
            this.ConnectionType = ConnectionType.DataEntry;
        }
        #endregion

        #region Properties
        public DataEntryConnectionType DataEntryType { get; protected set; }

        public override int TypeValue => (int)this.DataEntryType;
        #endregion

        #region Methods
        /// <summary>
        /// A data entry of this kind holds it as its first kind of information.
        /// </summary>
        public override void ApplyType(Connection connection)
        {
            base.ApplyType(connection);
            connection.DataEntry.ConnectionTypes.Clear();
            connection.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo { DataEntryConnectionType = this.DataEntryType, SubConnectionType = this.SubType });
        }
        #endregion
    }
}
