using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A password that an entry had, with when and by whom it was changed.
    /// </summary>
    [Serializable]
    public class PasswordHistory
    {
        #region Properties
        [XmlIgnore]
        public bool IsRevealed { get; set; }

        public string ItemID { get; set; }

        public string LoggedModifiedBy { get; set; }

        [XmlIgnore]
        public DateTime ModifiedDateTime
        {
            get
            {
                return DateTime.TryParse(this.ModifiedDateTimeString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime value) ? value : DateTime.MinValue;
            }
            set
            {
                this.ModifiedDateTimeString = value.ToString("o", CultureInfo.InvariantCulture);
            }
        }

        public string ModifiedDateTimeString { get; set; }

        [XmlIgnore]
        public string Password { get; set; }
        #endregion
    }
}
