/*
 * Works with connection templates: it finds and creates connections from templates, copies chosen
 * settings between connections and edits personal credentials and private keys, all through
 * TemplateService. Templates are found by a string ID, and SelectHostConnectorTemplate chooses
 * from a set of Guid IDs. IsLocalTemplateSupported tells whether local templates are supported,
 * which matters for FindLocalTemplate and for the allowLocalTemplates flag.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class TemplateManager
    {
        internal static bool IsLocalTemplateSupported => TemplateService.IsLocalTemplateSupported;

        /// <summary>
        /// The argument order is destination first, then source. By default everything is applied
        /// except the VPN and the custom image, so a call with only two arguments leaves those two
        /// as they are.
        /// </summary>
        internal static void ApplySpecificSettingsToTemplate(Connection destination, Connection source, bool applyHost = true, bool applyUsername = true, bool applyDomain = true, bool applyPassword = true, bool applyDescription = true, bool applyGroup = true, bool applyVPN = false, bool applyInformation = true, bool applyCustomImage = false)
        {
            TemplateService.ApplySpecificSettingsToTemplate(destination, source, applyHost, applyUsername, applyDomain, applyPassword, applyDescription, applyGroup, applyVPN, applyInformation, applyCustomImage);
        }

        /// <summary>
        /// FindTemplate and FindLocalTemplate return the template Connection for an ID, while this
        /// method returns a Connection created from that template.
        /// </summary>
        internal static Connection CreateFromTemplate(string id)
        {
            return TemplateService.CreateFromTemplate(id);
        }

        internal static Connection FindLocalTemplate(string id)
        {
            return TemplateService.FindLocalTemplate(id);
        }

        internal static Connection FindTemplate(string id)
        {
            return TemplateService.FindTemplate(id);
        }

        /// <summary>
        /// allowLocalTemplates is passed straight to the service and decides whether local
        /// templates may be chosen from the given IDs.
        /// </summary>
        internal static Connection SelectHostConnectorTemplate(Guid[] templatesID, bool allowLocalTemplates)
        {
            return TemplateService.SelectHostConnectorTemplate(templatesID, allowLocalTemplates);
        }

        /// <summary>
        /// All four values are passed unchanged, so group and name can be set in the same call that
        /// creates the template.
        /// </summary>
        internal static Connection CreateDefaultTypeTemplate(DataEntryConnectionType dataEntryType, string group, bool useDefaultSettings, string name) => TemplateService.CreateDefaultTypeTemplate(dataEntryType, group, useDefaultSettings, name);

        /// <summary>
        /// The two personal edit actions take no arguments and return nothing; their effect is up
        /// to the service.
        /// </summary>
        internal static void EditMyPersonalCredentials() => TemplateService.EditMyPersonalCredentials();

        internal static void EditMyPersonalPrivateKey() => TemplateService.EditMyPersonalPrivateKey();
    }
}
