/*
 * Handles the RDMO online account: login and logout, login state and user name, the web client
 * proxy, messages, tickets, backups and subscription type mapping, all through RDMOService. The
 * login flag DisableGoOfflineFromLucidLogin can be written here, and the setter changes the
 * service's own value. Login has two overloads, and the short one always passes isFirstLogin as
 * false.
 */
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class RDMOManager
    {
        /// <summary>
        /// The setter writes directly into RDMOService, so the change is seen by every later login
        /// that reads the flag.
        /// </summary>
        internal static bool DisableGoOfflineFromLucidLogin { get => RDMOService.DisableGoOfflineFromLucidLogin; set => RDMOService.DisableGoOfflineFromLucidLogin = value; }
        internal static bool IsLogged => RDMOService.IsLogged;
        internal static string LoggedUserName => RDMOService.LoggedUserName;
        /// <summary>
        /// Returns the service's client object, so calls made through it go to the same client the
        /// service uses.
        /// </summary>
        internal static IRDMOClient WebProxy => RDMOService.WebProxy;

        internal static bool Login(bool forcePromptLucid, bool isFirstLogin)
        {
            return RDMOService.Login(forcePromptLucid, isFirstLogin);
        }

        /// <summary>
        /// Same as Login(forcePromptLucid, false); use the two-argument overload when this is the
        /// first login.
        /// </summary>
        internal static bool Login(bool forcePromptLucid) => RDMOService.Login(forcePromptLucid, false);

        internal static bool OpenTicket(string subject) => RDMOService.OpenTicket(subject);

        internal static string[] GetBackupDataSources() => RDMOService.GetBackupDataSources();

        /// <summary>
        /// Whether state is reset on logout is decided by the reset argument, which is passed to
        /// the service unchanged.
        /// </summary>
        internal static void Logout(bool reset)
        {
            RDMOService.Logout(reset);
        }

        internal static void ProcessMessages(RDMOLoginEntity rdmoLoginInfo)
        {
            RDMOService.ProcessMessages(rdmoLoginInfo);
        }

        /// <summary>
        /// The body is optional and passed as null when left out.
        /// </summary>
        internal static bool SendSchemaMessage(string xml, string body = null)
        {
            return RDMOService.SendSchemaMessage(xml, body);
        }

        internal static void ShowSaveResultError(SaveResult result, string details)
        {
            RDMOService.ShowSaveResultError(result, details);
        }

        /// <summary>
        /// Maps a SubscriptionProductType to an RDMOSubscriptionType.
        /// </summary>
        internal static RDMOSubscriptionType ToRDMOSubscriptionType(SubscriptionProductType subscriptionType)
        {
            return RDMOService.ToRDMOSubscriptionType(subscriptionType);
        }
    }
}
