/*
 * Declares the template contract, in which templates are Connection objects. It exposes three
 * sortable binding lists (local, shared and Templates) and an IsLocalTemplateSupported flag. It
 * builds connections from a template id or from per-type defaults, and offers picking, lookup by
 * id or name, and removal from the local or shared side.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    using System;
    using Daldevel.RemoteDesktopManager.Business;

    public interface ITemplateService : IService
    {
        bool IsLocalTemplateSupported { get; }

        SortableBindingList<Connection> LocalTemplates { get; }

        SortableBindingList<Connection> SharedTemplates { get; }

        SortableBindingList<Connection> Templates { get; }

        void AddTemplate(Connection connection, bool addConnection = true);

        /// <summary>
        /// Every apply flag defaults to true except applyVPN and applyCustomImage, so a caller must
        /// opt in to those two.
        /// </summary>
        void ApplySpecificSettingsToTemplate(Connection destination, Connection source, bool applyHost = true, bool applyUsername = true, bool applyDomain = true, bool applyPassword = true, bool applyDescription = true, bool applyGroup = true, bool applyVPN = false, bool applyInformation = true, bool applyCustomImage = false);

        /// <summary>
        /// Only this string-keyed overload takes reset, which defaults to false; the five typed
        /// overloads share the subtype, allowNull and currentGroup parameters.
        /// </summary>
        Connection CreateDefaultTypeTemplate(string defaultTemplateTypeId, 
            string subTemplateId, bool allowNull, string currentGroup, bool reset = false);

        Connection CreateDefaultTypeTemplate(ConnectionType connectionType, 
            string connectionSubType, bool allowNull, string currentGroup);

        Connection CreateDefaultTypeTemplate(GroupConnectionType connectionType, 
            string connectionSubType, bool allowNull, string currentGroup);

        Connection CreateDefaultTypeTemplate(DataEntryConnectionType connectionType, 
            string connectionSubType, bool allowNull, string currentGroup);

        Connection CreateDefaultTypeTemplate(CredentialResolverConnectionType connectionType, 
            string connectionSubType, bool allowNull, string currentGroup);

        Connection CreateDefaultTypeTemplate(DocumentConnectionType connectionType, 
            string connectionSubType, bool allowNull, string currentGroup);

        Connection CreateFromTemplate(string id);
        /// <summary>
        /// allowNull defaults to false here and in CreateMyPersonalPrivateKey.
        /// </summary>
        Connection CreateMyPersonalCredentials(bool allowNull = false);

        Connection CreateMyPersonalPrivateKey(bool allowNull = false);

        /// <summary>
        /// subTemplateId is optional here and in HasDefaultTypeTemplate, defaulting to null.
        /// </summary>
        bool EditDefaultTypeTemplate(string defaultTemplateTypeId, string subTemplateId = null);
        Connection FindTemplate(string id);

        string GetTemplateName(Connection connection);
        bool HasDefaultTypeTemplate(string defaultTemplateTypeId, string subTemplateId = null);

        void RemoveLocalTemplate(Connection connection);

        void RemoveSharedTemplate(Connection connection);

        void ResetDefaultTypeTemplate(string defaultTemplateTypeId);
        CredentialMyPersonalCredentialResolver ResolveMyDefaultCredentials();

        /// <summary>
        /// Candidates are given as Guid ids, whereas SelectTemplate takes Connection objects.
        /// </summary>
        Connection SelectHostConnectorTemplate(Guid[] templatesID, bool allowLocalTemplates);

        /// <summary>
        /// Every parameter is optional, and templates defaults to null.
        /// </summary>
        Connection SelectTemplate(bool keepId = false, Connection[] templates = null, 
            bool allowLocalTemplates = false, bool isOpenWithParameters = false);

        void SetTemplateSourceID(Connection connection, bool resetID);
        Connection FindTemplateByName(string name);
    }
}
