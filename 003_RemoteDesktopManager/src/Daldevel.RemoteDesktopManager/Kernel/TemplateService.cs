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
            if (applyHost)
            {
                destination.Host = source.Host;
            }

            if (applyUsername)
            {
                destination.UserName = source.UserName;
            }

            if (applyDomain)
            {
                destination.Domain = source.Domain;
            }

            if (applyPassword)
            {
                destination.Password = source.Password;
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

        public static Connection FindTemplate(string id)
        {
            return LocalTemplates.Concat(SharedTemplates()).FirstOrDefault(t => string.Equals(t.ID.ToString(), id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The first of <paramref name="templatesID"/> that is a shared template, else a local one when they are allowed.
        /// </summary>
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
    }
}
