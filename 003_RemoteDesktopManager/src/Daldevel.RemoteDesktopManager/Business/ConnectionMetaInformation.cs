using System;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ConnectionMetaInformation
    {
        public string Company { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        [XmlIgnore]
        public bool HasContact => !string.IsNullOrEmpty(this.FirstName) || !string.IsNullOrEmpty(this.LastName) || !string.IsNullOrEmpty(this.Company) || !string.IsNullOrEmpty(this.Email);

        public string LastName { get; set; }

        [XmlIgnore]
        public string NameLabel
        {
            get
            {
                var fullName = string.Join(" ", new[] { this.FirstName, this.LastName }.Where(part => !string.IsNullOrEmpty(part)));
                if (!string.IsNullOrEmpty(fullName))
                {
                    return fullName;
                }

                return !string.IsNullOrEmpty(this.Company) ? this.Company : this.Email;
            }
        }
    }
}
