/*
 * Builds RSA SecurID credentials by pairing a username and PIN, taken from the entry or from My
 * Account settings, with a one-time code the user types each time, so a prompt is always reported.
 */
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialRSASecurIDResolver : CredentialResolver
    {
        public CredentialRSASecurIDResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Enabled)
        {
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (this.CredentialResolveMode == CredentialResolveMode.Disabled)
            {
                return false;
            }

            // Only Enabled mode continues, because the one-time code always needs a prompt.
            if (this.CredentialResolveMode != CredentialResolveMode.Enabled)
            {
                return false;
            }

            base.Execute(credConnection, owner, destination);
            var credentialConnection = credConnection.Credentials;
            string username = credentialConnection.RSASecurIDUsername;
            string pin = credentialConnection.RSASecurIDPin;

            // Overwrite password when using My Account
            if (credentialConnection.RSASecurIDUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                // An empty stored username opens the settings dialog, and closing it without
                // saving gives false.
                if (string.IsNullOrEmpty(DataSourceService.UserSettings.RSASecurIDUsername))
                {
                    if (!UIService.ShowRSASecurIDMyAccountSettings())
                    {
                        return false;
                    }
                }

                username = DataSourceService.UserSettings.RSASecurIDUsername;
                pin = DataSourceService.UserSettings.RSASecurIDPin;
            }

            // Show OTP prompt
            var otpResult = UIService.ShowRSASecurIDPrompt();
            if (otpResult.Canceled || string.IsNullOrEmpty(otpResult.OTP))
            {
                return false;
            }

            UserName = username;
            // The password is the PIN followed directly by the code: PIN 1234 and code 567890 give
            // 1234567890.
            Password = pin + otpResult.OTP;
            return true;
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            return true;
        }
    }
}
