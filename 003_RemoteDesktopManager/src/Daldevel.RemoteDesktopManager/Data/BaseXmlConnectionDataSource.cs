using System;
using System.Security;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Data
{
    /// <summary>
    /// A data source kept in a local file, protected by a master key.
    /// </summary>
    [Serializable]
    public abstract class BaseXmlConnectionDataSource : BaseConnectionDataSource
    {
        #region Properties
        [XmlIgnore]
        public SecureString MasterKey { get; set; }

        /// <summary>
        /// The master key kept with the data source's settings when the user isn't asked for it.
        /// </summary>
        public string MasterKeyPassword { get; set; }

        /// <summary>
        /// The master key in use before a change, until the entries are saved again under the new one.
        /// </summary>
        [XmlIgnore]
        public SecureString OldMasterKey { get; set; }

        public bool PromptForMasterKeyPassword { get; set; }

        public override bool SupportMasterKey => true;
        #endregion

        #region Methods
        /// <summary>
        /// Saves every entry again (after a master key change).
        /// </summary>
        public void SaveConnection()
        {
            this.BeginBatch();

            try
            {
                foreach (var connection in this.Engine.Connections)
                {
                    this.SaveConnection(connection);
                }
            }
            finally
            {
                this.EndBatch();
            }
        }
        #endregion
    }
}
