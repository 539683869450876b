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
    }
}
