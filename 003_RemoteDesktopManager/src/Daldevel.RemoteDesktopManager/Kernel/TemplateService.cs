using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The templates: the local ones, kept in a file under the configuration folder, and the shared ones of the open data source.
    /// </summary>
    public static class TemplateService
    {
        #region Members
        private static SortableBindingList<Connection> localTemplates;
        #endregion

        #region Properties
        public static bool IsLocalTemplateSupported => true;

        public static SortableBindingList<Connection> LocalTemplates => localTemplates ?? (localTemplates = LoadLocalTemplates());

        private static string LocalTemplatesFileName => Path.Combine(FileService.ApplicationDirectory, "Templates.xml");
        #endregion

        #region Methods
        public static void ApplySpecificSettingsToTemplate(Connection destination, Connection source, bool applyHost = true, bool applyUsername = true, bool applyDomain = true, bool applyPassword = true, bool applyDescription = true, bool applyGroup = true, bool applyVPN = false, bool applyInformation = true, bool applyCustomImage = false)
        {
            destination.Name = source.Name;
            ConnectionTypeDescriptor descriptor = ConnectionTypeService.Find(destination);
            if (applyHost)
            {
                destination.Host = source.Host;
                descriptor?.SetHost(destination, ConnectionTypeService.GetHost(source));
            }

            if (applyUsername)
            {
                destination.UserName = source.UserName;
                descriptor?.SetHostUserName(destination, ConnectionTypeService.GetHostUserName(source));
            }

            if (applyDomain)
            {
                destination.Domain = source.Domain;
            }

            if (applyPassword)
            {
                destination.Password = source.Password;
                descriptor?.SetHostPassword(destination, ConnectionTypeService.GetHostPassword(source));
            }

            if (applyDescription)
            {
                destination.Description = source.Description;
            }

            if (applyGroup)
            {
                destination.Group = source.Group;
            }

            if (applyVPN)
            {
                destination.VPN = source.VPN;
            }

            if (applyInformation)
            {
                destination.MetaInformation = source.MetaInformation;
            }

            if (applyCustomImage)
            {
                destination.Image = source.Image;
                destination.ImageName = source.ImageName;
            }
        }

        /// <summary>
        /// A new entry made from the template of <paramref name="id"/>, or null when there is no such template.
        /// </summary>
        /// <summary>
        /// A credential entry holding the user's own credentials (his "My Personal Credentials"), with the password or without it.
        /// </summary>
        public static Connection CreateMyPersonalCredentials(bool includePassword)
        {
            var settings = DataSourceService.UserSettings;
            return new Connection
            {
                ID = new Guid("9F3C3BCF-068A-4927-B996-CA52154CAE3B"),
                ConnectionType = ConnectionType.Credential,
                Name = Properties.UIResources.lblMyPersonalCredentials,
                UserName = settings.MyPersonalCredentialsUserName,
                Domain = settings.MyPersonalCredentialsDomain,
                Password = includePassword ? settings.MyPersonalCredentialsPassword : null
            };
        }

        public static Connection CreateFromTemplate(string id)
        {
            var template = FindTemplate(id);
            if (template == null)
            {
                return null;
            }

            var connection = template.Copy();
            connection.ID = Guid.NewGuid();
            connection.IsTemplate = false;
            connection.SharedTemplate = false;
            return connection;
        }

        public static Connection FindLocalTemplate(string id)
        {
            return LocalTemplates.FirstOrDefault(t => string.Equals(t.ID.ToString(), id, StringComparison.OrdinalIgnoreCase));
        }

        public static Connection FindTemplate(string id)
        {
            return LocalTemplates.Concat(SharedTemplates()).FirstOrDefault(t => string.Equals(t.ID.ToString(), id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The first of <paramref name="templatesID"/> that is a shared template, else a local one when they are allowed.
        /// </summary>
        /// <summary>
        /// The templates that the current data source shares; none without a data source.
        /// </summary>
        public static Connection[] GetSharedTemplates()
        {
            return DataSourceService.DataSource == null ? new Connection[0] : SharedTemplates();
        }

        /// <summary>
        /// Lets the user pick one of the templates given (by default the shared ones, with the local ones when allowed) and gives a copy of it,
        /// with a new ID unless keepId; none when the user cancels.
        /// </summary>
        public static Connection SelectTemplate(bool keepId = false, Connection[] templates = null, bool allowLocalTemplates = false, bool isOpenWithParameters = false)
        {
            Connection[] candidates = templates ?? (allowLocalTemplates ? GetSharedTemplates().Concat(LocalTemplates).ToArray() : GetSharedTemplates());
            Core.ISelectTemplateResult result = UIService.ShowSelectTemplate(candidates, false, false, isOpenWithParameters);
            if (result == null || result.Result != System.Windows.Forms.DialogResult.OK)
            {
                return null;
            }

            Connection template = candidates.FirstOrDefault(t => string.Equals(t.ID.ToString(), result.TemplateId, StringComparison.OrdinalIgnoreCase)) ?? FindTemplate(result.TemplateId);
            if (template == null)
            {
                return null;
            }

            Connection connection = template.Copy();
            if (!keepId)
            {
                connection.ID = Guid.NewGuid();
            }

            return connection;
        }

        public static Connection SelectHostConnectorTemplate(Guid[] templatesID, bool allowLocalTemplates)
        {
            var candidates = allowLocalTemplates ? SharedTemplates().Concat(LocalTemplates) : SharedTemplates();
            return candidates.FirstOrDefault(t => templatesID.Contains(t.ID));
        }

        /// <summary>
        /// Records in an entry just made from a template (still with the template's ID) which template it came from; keeps an earlier record unless overwrite.
        /// </summary>
        public static void SetTemplateSourceID(Connection connection, bool overwrite)
        {
            if (overwrite || string.IsNullOrEmpty(connection.TemplateSourceID))
            {
                connection.TemplateSourceID = connection.ID.ToString();
            }
        }

        private static SortableBindingList<Connection> LoadLocalTemplates()
        {
            var templates = new SortableBindingList<Connection>();
            if (File.Exists(LocalTemplatesFileName))
            {
                using (var stream = File.OpenRead(LocalTemplatesFileName))
                {
                    foreach (var template in (Connection[])new XmlSerializer(typeof(Connection[])).Deserialize(stream))
                    {
                        templates.Add(template);
                    }
                }
            }

            return templates;
        }

        private static Connection[] SharedTemplates()
        {
            return DataSourceService.DataSource.GetConnections().Where(c => c.SharedTemplate).ToArray();
        }
        #endregion

        public static string PersonalCredentialsFileName => System.IO.Path.Combine(FileService.ApplicationDirectory, "PersonalCredentials.xml");

        public static string PersonalPrivateKeyFileName => System.IO.Path.Combine(FileService.ApplicationDirectory, "PersonalPrivateKey.xml");

        /// <summary>
        /// A new data entry of the given kind, in the folder given.
        /// </summary>
        public static Connection CreateDefaultTypeTemplate(DataEntryConnectionType dataEntryType, string group, bool useDefaultSettings, string name)
        {
            var connection = ConnectionService.CreateConnectionInstance(ConnectionType.DataEntry, useDefaultSettings);
            connection.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo { DataEntryConnectionType = dataEntryType });
            connection.Group = group;
            connection.Name = name;
            return connection;
        }

        /// <summary>
        /// Edits the user's own credentials, kept in a file of the user's application folder.
        /// </summary>
        public static void EditMyPersonalCredentials()
        {
            EditPersonalEntry(PersonalCredentialsFileName, ConnectionType.Credential, "My Personal Credentials");
        }

        public static void EditMyPersonalPrivateKey()
        {
            EditPersonalEntry(PersonalPrivateKeyFileName, ConnectionType.PrivateKey, "My Private Key");
        }

        private static void EditPersonalEntry(string fileName, ConnectionType connectionType, string name)
        {
            var connection = System.IO.File.Exists(fileName) ? Managers.SerializationManager.LoadObjectFromFile(fileName, typeof(Connection)) as Connection : null;
            if (connection == null)
            {
                connection = ConnectionService.CreateConnectionInstance(connectionType);
                connection.Name = name;
            }

            var result = UIService.ShowConnectionEditor(new ConnectionEditorParameters { Connection = connection, IsNew = !System.IO.File.Exists(fileName) });
            if (result != null && result.Edited)
            {
                Managers.SerializationManager.SaveObjectToFile(fileName, connection);
            }
        }
    }
}
