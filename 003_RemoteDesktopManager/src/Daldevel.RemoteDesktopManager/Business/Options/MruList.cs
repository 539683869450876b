using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// The texts last used, the most recent first, without duplicates.
    /// </summary>
    [Serializable]
    public class MruList
    {
        #region Constants
        private const int MAXIMUM_COUNT = 10;
        #endregion

        #region Properties
        [XmlIgnore]
        public string First => this.Items.Count > 0 ? this.Items[0] : null;

        [XmlArrayItem("Item")]
        public List<string> Items { get; set; } = new List<string>();
        #endregion

        #region Methods
        public void Add(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            this.Items.Remove(value);
            this.Items.Insert(0, value);

            if (this.Items.Count > MAXIMUM_COUNT)
            {
                this.Items.RemoveRange(MAXIMUM_COUNT, this.Items.Count - MAXIMUM_COUNT);
            }
        }
        #endregion
    }
}
