/*
 * Builds a hashed lookup key from a host and user name, and asks the user for a two-factor token
 * for a password manager client. SetTwoFactor turns the client's provider id into a localized
 * dialog title, shows a text dialog and stores the typed text on the client as TwoFactorToken.
 */
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using PassMan.Client;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PleasantPasswordManager
    {
        public static string CurrentKey { get; set; }

        public static string GenerateDictionaryKey(string host, string username)
        {
            // The two values are joined with a semicolon before hashing, so host "srv" and user
            // "bob" hash the text "srv;bob".
            return UnsafeEncryptionUtils.CreateSHAHash(string.Join(";", new[] { host, username }));
        }

        public static bool SetTwoFactor(PassManClient passManClient, string host, string username)
        {
            // Returns false without showing a dialog when the client, host or user name is
            // missing; after the dialog it returns true whatever was entered.
            if (passManClient == null || string.IsNullOrWhiteSpace(host) || string.IsNullOrWhiteSpace(username))
                return false;

            string title;

            switch (passManClient.TwoFactorProvider)
            {
                case "google-authenticator": title = BusinessResources.TwoFactorAuthenticationType_GoogleAuthenticator; break;
                case "radius": title = BusinessResources.TwoFactorAuthenticationType_Radius; break;
                // Both Yubikey provider ids share one title, and any unlisted provider id is shown
                // as the title unchanged.
                case "yubikey":
                case "yubikey-embedded-server": title = BusinessResources.TwoFactorAuthenticationType_Yubikey; break;
                default: title = passManClient.TwoFactorProvider; break;
            }

            passManClient.TwoFactorToken = UIService.ShowTextFieldDialog(title, null, UIResources.lblTwoFactorKey, null, false);

            return true;
        }
    }
}
