namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [System.Serializable]
    public class RepositoryEntity
    {
        #region Properties
        public string Description { get; set; }

        public System.Guid ID { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string IDString => this.ID.ToString();

        public bool IsAllowedOffline { get; set; } = true;

        /// <summary>
        /// Whether the vault is locked: its entries can be read but not changed.
        /// </summary>
        public bool IsLocked { get; set; }

        public string Name { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public object Tag { get; set; }
        #endregion

        [System.Xml.Serialization.XmlIgnore]
        public bool Selected { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public Daldevel.Drawing.Image SmallImage => Managers.ImageResources.RepositorySmall;
    }
}
