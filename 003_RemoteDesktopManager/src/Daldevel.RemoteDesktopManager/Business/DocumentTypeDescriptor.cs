using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DocumentTypeDescriptor : BaseConnectionTypeDescriptor
    {
        #region Properties
        public DocumentConnectionType DocumentType { get; protected set; }

        /// <summary>
        /// Whether the program can show the document itself.
        /// </summary>
        public virtual bool SupportView => true;
        #endregion

        #region Methods
        public override void ApplyType(Connection connection)
        {
            base.ApplyType(connection);
            connection.Document.DocumentType = this.DocumentType;
            connection.Document.ConnectionSubType = this.SubType;
            connection.ConnectionSubType = this.SubType;
        }
        #endregion
    }
}
