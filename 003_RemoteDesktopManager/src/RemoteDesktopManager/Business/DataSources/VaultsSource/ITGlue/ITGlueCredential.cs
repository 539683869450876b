#region Imports


#endregion

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// ITGlue Credential Item
    /// </summary>
    public class ITGlueCredential
    {
        public ITGlueCredential()
        {

        }

        public ITGlueCredential(string name, string username, string password, string organization, string id)
        {
            ID = id;
            Name = name;
            Username = username;
            Password = password;
            Organization = organization;
        }

        /// <summary>
        /// Credential ID
        /// </summary>
        public string ID { get; set; } 

        /// <summary>
        /// Credential Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Credential organization
        /// </summary>
        public string Organization { get; set; }
        
        /// <summary>
        /// Credential password
        /// </summary>
        public string Password { get; set; }
        
        /// <summary>
        /// Credential username
        /// </summary>
        public string Username { get; set; }
    }

    /// <summary>
    /// ITGlue Organization Item
    /// </summary>
    public class ITGlueOrganization
    {
        /// <summary>
        /// Organization ID
        /// </summary>
        public string ID;

        /// <summary>
        /// Organization name
        /// </summary>
        public string Name;

        public ITGlueOrganization()
        {

        }

        public ITGlueOrganization(string id, string name)
        {
            ID = id;
            Name = name;
        }
    }
}
