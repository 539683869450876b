/*
 * Resolves a login, password, one-time-password info and optionally a private key for a connection
 * from a Keeper vault. Execute decides the vault login, which is an enterprise domain, the user's
 * My Account settings, or the entry's own username with an optional password prompt. It opens the
 * vault with KeeperManager.GetAccounts and takes one record, either picked by the user in a dialog
 * or matched by the stored record Uid. When the entry says the private key comes from a Keeper
 * field, the key read from that record is also pushed into the owner connection's settings for its
 * connection type. InjectDynamicValue stores a record Uid from the dynamic value and disables the
 * list dialog.
 */
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialKeeperResolver : CredentialResolver
    {
        /// <summary>
        /// The resolver starts in Enabled mode, which the prompting branches of Execute require.
        /// </summary>
        public CredentialKeeperResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Enabled)
        {
        }

        /// <summary>
        /// Returns true only after a record is found and its fields are copied, and false when the
        /// mode forbids a prompt, a dialog is cancelled or no record matches. The outer catch
        /// handles every exception raised inside, including the UserCancelConnectionException
        /// thrown when the vault cannot be read, so this method reports failure by returning false
        /// after logging and showing an error rather than by throwing.
        /// </summary>
        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            try
            {
                if (this.CredentialResolveMode == CredentialResolveMode.Disabled)
                {
                    return false;
                }

                // The base result is ignored and resolution continues either way.
                base.Execute(credConnection, owner, destination);

                var credentialConnection = credConnection.Credentials;

                KeeperSecurity.Vault.VaultOnline vault;
                KeeperRecord[] allRecords;
                // The alternate-password flag is passed unchanged to both vault reads and to the
                // selection dialog.
                bool alternatePassword = credentialConnection.KeeperUseAlternatePassword;
                string Username;
                string Password;

                //Enterprise
                if (credentialConnection.KeeperLoginType == KeeperLoginType.Enterprise)
                {
                    // Enterprise login hands the domain to KeeperManager in the username slot,
                    // with an empty password.
                    Username = credentialConnection.KeeperEnterpriseDomain;
                    Password = string.Empty;
                }
                else
                {
                    //Private
                    if (credentialConnection.KeeperUseMyAccountSettings) // Overwrite password when using my account
                    {
                        // The settings dialog opens only when both the stored username and
                        // password are empty; if either one is set, the stored pair is used as is.
                        if (string.IsNullOrEmpty(DataSourceService.UserSettings.KeeperUsername) && string.IsNullOrEmpty(DataSourceService.UserSettings.KeeperPassword))
                        {
                            if (this.CredentialResolveMode != CredentialResolveMode.Enabled)
                            {
                                return false;
                            }

                            // Closing the dialog without saving ends with false rather than a
                            // cancel exception.
                            if (!UIService.ShowKeeperMyAccountSettings())
                            {
                                return false;
                            }

                        }

                        Username = DataSourceService.UserSettings.KeeperUsername;
                        Password = DataSourceService.UserSettings.KeeperPassword;
                    }
                    else
                    {
                        Username = credentialConnection.KeeperUsername;
                        Password = credentialConnection.KeeperPassword;

                        if (credentialConnection.KeeperAlwaysPromptForPassword)
                        {
                            if (this.CredentialResolveMode != CredentialResolveMode.Enabled)
                            {
                                return false;
                            }

                            // The prompt result replaces the stored password, and an empty reply
                            // ends with false.
                            Password = UIService.ShowLoginPassword(Properties.BusinessResources.CredentialResolverConnectionType_KeeperEnterprise, null);

                            if (string.IsNullOrEmpty(Password))
                            {
                                return false;
                            }
                        }
                    }
                }

                // Both branches open the vault the same way and differ only in how the record is
                // chosen.
                if (credentialConnection.KeeperAlwaysPromptWithList)
                {

                    // Any error while reading the vault becomes a cancel, which the outer catch
                    // then logs and reports.
                    try
                    {
                        (vault, allRecords) = KeeperManager.GetAccounts(credentialConnection.KeeperLoginType, Username, Password, alternatePassword, credConnection);
                    }
                    catch (Exception)
                    {
                        throw new UserCancelConnectionException();
                    }

                    // A null vault or null record array is treated the same as a read failure.
                    if (vault == null || allRecords == null)
                    {
                        throw new UserCancelConnectionException();
                    }

                    // This mode check follows the vault read, so the vault is opened even when the
                    // dialog is not allowed.
                    if (this.CredentialResolveMode != CredentialResolveMode.Enabled)
                    {
                        return false;
                    }

                    // The dialog receives the vault that is already open and its records, together
                    // with the login values.
                    var returnValue = UIService.ShowSelectKeeperEntry(vault, allRecords, credentialConnection.KeeperLoginType, Username, Password, alternatePassword);

                    // A cancelled dialog or one closed without a chosen entry gives false.
                    if (returnValue.Canceled || returnValue.SelectedEntry == null)
                    {
                        return false;
                    }

                    this.UserName = returnValue.SelectedEntry.Login;
                    this.Password = returnValue.SelectedEntry.Password;
                    this.OTPInfo = returnValue.SelectedEntry.OTPInfo;
                    // The key is read from the record only when it is configured to come from a
                    // Keeper field; otherwise this method leaves DataPrivateKey unset.
                    if (credentialConnection.KeeperPrivateKeyType == KeeperPrivateKeyType.FilePathOfPrivateKeyKeeperField)
                    {
                        this.DataPrivateKey = returnValue.SelectedEntry.GetPrivateKey(credentialConnection);
                        var descriptor = ConnectionTypeManager.Find(owner);
                        // The key is copied into the owner only if its type descriptor supports
                        // private keys. SSH shell, SFTP and SCP tunnel go to the terminal
                        // settings, FTP and SFTP-over-FTP tunnel go to the FTP settings, and
                        // PuTTY, SCP and WebDav each go to their own, while any other type keeps
                        // only DataPrivateKey.
                        if (descriptor != null && descriptor.SupportPrivateKey)
                        {
                            switch (owner.ConnectionType)
                            {
                                case ConnectionType.SSHShell:
                                case ConnectionType.SFTP:
                                case ConnectionType.SCPTunnel:
                                    owner.Terminal.SetPrivateKey(this.DataPrivateKey);
                                    break;
                                case ConnectionType.FTP:
                                case ConnectionType.SFTPFtpTunnel:
                                    owner.Ftp.SetPrivateKey(this.DataPrivateKey);
                                    break;
                                case ConnectionType.PuTTY:
                                    owner.Putty.SetPrivateKey(this.DataPrivateKey);
                                    break;
                                case ConnectionType.SCP:
                                    owner.Scp.SetPrivateKey(this.DataPrivateKey);
                                    break;
                                case ConnectionType.WebDav:
                                    owner.WebDav.SetPrivateKey(this.DataPrivateKey);
                                    break;
                            }
                        }
                    }

                    return true;
                }
                else
                {

                    try
                    {
                        (vault, allRecords) = KeeperManager.GetAccounts(credentialConnection.KeeperLoginType, Username, Password, alternatePassword, credConnection);
                    }
                    catch (Exception)
                    {
                        throw new UserCancelConnectionException();
                    }

                    if (vault == null || allRecords == null)
                    {
                        throw new UserCancelConnectionException();
                    }

                    // The saved KeeperAccountId, or one injected from the dynamic value, is
                    // compared with each record's Uid; the first match wins, and no match gives
                    // false.
                    KeeperRecord kpr = allRecords.FirstOrDefault(x => x.Uid == credentialConnection.KeeperAccountId);

                    if (kpr == null)
                    {
                        return false;
                    }

                    this.UserName = kpr.Login;
                    this.Password = kpr.Password;
                    this.OTPInfo = kpr.OTPInfo;
                    // Same private-key handling as in the list branch, using the matched record.
                    if (credentialConnection.KeeperPrivateKeyType == KeeperPrivateKeyType.FilePathOfPrivateKeyKeeperField)
                    {
                        this.DataPrivateKey = kpr.GetPrivateKey(credentialConnection);
                        var descriptor = ConnectionTypeManager.Find(owner);
                        if (descriptor != null && descriptor.SupportPrivateKey)
                        {
                            switch (owner.ConnectionType)
                            {
                                case ConnectionType.SSHShell:
                                case ConnectionType.SFTP:
                                case ConnectionType.SCPTunnel:
                                    owner.Terminal.SetPrivateKey(this.DataPrivateKey);
                                    break;
                                case ConnectionType.FTP:
                                case ConnectionType.SFTPFtpTunnel:
                                    owner.Ftp.SetPrivateKey(this.DataPrivateKey);
                                    break;
                                case ConnectionType.PuTTY:
                                    owner.Putty.SetPrivateKey(this.DataPrivateKey);
                                    break;
                                case ConnectionType.SCP:
                                    owner.Scp.SetPrivateKey(this.DataPrivateKey);
                                    break;
                                case ConnectionType.WebDav:
                                    owner.WebDav.SetPrivateKey(this.DataPrivateKey);
                                    break;
                            }
                        }
                    }

                    return true;
                }

            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
                UIService.ShowErrorMessage(Properties.MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);

                return false;
            }
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A dynamic value fixes the record, so no prompt is reported; otherwise the
            // password-prompt flag or the list flag on the resolver's stored credentials decides.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }

            return credentialsConnection.KeeperAlwaysPromptForPassword || credentialsConnection.KeeperAlwaysPromptWithList;
        }

        public override void InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            string credentialDynamicValue = CredentialResolver.GetCredentialDynamicValue(owner, destination);

            if (owner == null || credentialConnection == null || string.IsNullOrEmpty(credentialDynamicValue))
            {
                return;
            }

            // Only a value made entirely of whitespace reaches this check, since null and empty
            // have already returned.
            if (string.IsNullOrWhiteSpace(credentialDynamicValue))
            {
                return;
            }

            // The whole value is taken as the record Uid, and clearing the list flag sends Execute
            // to the Uid lookup.
            credentialConnection.KeeperAccountId = credentialDynamicValue;
            credentialConnection.KeeperAlwaysPromptWithList = false;
        }
    }
}
