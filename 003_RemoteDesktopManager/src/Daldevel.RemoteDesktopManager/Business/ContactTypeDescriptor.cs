using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ContactTypeDescriptor : BaseConnectionTypeDescriptor
    {
        #region Properties
        /// <summary>
        /// The kinds of contact share the one contact type; each but the default is told by its sub type.
        /// </summary>
        public override int TypeValue => (int)ContactConnectionType.Default;
        #endregion

        #region Methods
        public override void ApplyType(Connection connection)
        {
            base.ApplyType(connection);
            connection.MetaInformation.ContactType = this.TypeValue;
            connection.MetaInformation.ConnectionSubType = this.SubType;
        }
        #endregion
    }
}
