using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A user group of the data source's security.
    /// </summary>
    [Serializable]
    public class GroupInfoEntity
    {
        public string ID { get; set; } = Guid.NewGuid().ToString();

        public string Description { get; set; } = string.Empty;

        public string Name { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public Daldevel.Drawing.Image SmallImage => Managers.ImageResources.SecurityGroupSmall;
    }
}
