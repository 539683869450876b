using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using KeeperSecurity.Authentication;
using KeeperSecurity.Vault;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Opens Keeper vaults (with a master password, or through an enterprise domain) and turns their login records into KeeperRecord.
    /// </summary>
    public static class KeeperManager
    {
        #region Constants
        private const string PrivateKeyFieldName = "Private Key File";
        #endregion

        #region Fields
        private static readonly Dictionary<string, VaultOnline> vaults = new Dictionary<string, VaultOnline>(StringComparer.OrdinalIgnoreCase);
        #endregion

        #region Methods
        /// <summary>
        /// The vault of <paramref name="username"/> (the enterprise domain for an enterprise sign-in), synchronized, with its login records.
        /// </summary>
        public static (VaultOnline, KeeperRecord[]) GetAccounts(KeeperLoginType loginType, string username, string password, bool useAlternatePassword = false, Connection connection = null)
        {
            var auth = new AuthSync();
            string key = auth.Server + "|" + loginType + "|" + username;
            if (!vaults.TryGetValue(key, out VaultOnline vault))
            {
                if (loginType == KeeperLoginType.Enterprise)
                {
                    auth.LoginSso(username);
                }
                else
                {
                    auth.Login(username, password, useAlternatePassword);
                }

                vault = new VaultOnline(auth);
                vaults[key] = vault;
            }

            vault.SyncDown();
            return (vault, vault.KeeperRecords.Select(r => ToKeeperRecord(r, vault)).ToArray());
        }

        private static KeeperRecord ToKeeperRecord(PasswordRecord record, VaultOnline vault)
        {
            return new KeeperRecord
            {
                Uid = record.Uid,
                Title = record.Title,
                Login = record.Login,
                Password = record.Password,
                Folder = vault.Folders.FirstOrDefault(f => f.FolderUid == record.FolderUid) ?? vault.RootFolder,
                OTPInfo = ToOTPInfo(record.Totp),
                PrivateKeyFilePath = record.Custom.FirstOrDefault(f => string.Equals(f.Name, PrivateKeyFieldName, StringComparison.OrdinalIgnoreCase))?.Value,
            };
        }

        /// <summary>
        /// The one-time password settings of an otpauth://totp/ URL, or null when the record has none.
        /// </summary>
        private static OTPInfo ToOTPInfo(string totpUrl)
        {
            if (string.IsNullOrEmpty(totpUrl) || !Uri.TryCreate(totpUrl, UriKind.Absolute, out Uri uri))
            {
                return null;
            }

            var query = System.Web.HttpUtility.ParseQueryString(uri.Query);
            var info = new OTPInfo
            {
                Key = query["secret"],
                TimeStep = int.TryParse(query["period"], out int period) ? period : 30,
                CodeSize = query["digits"] == "8" ? OTPCodeSize.EightDigit : OTPCodeSize.SixDigit,
                HashAlgorithm = Enum.TryParse(query["algorithm"], true, out OTPHashAlgorithm algorithm) ? algorithm : OTPHashAlgorithm.SHA1,
                QRCodeApplicationName = query["issuer"],
                QRCodeAccountName = Uri.UnescapeDataString(uri.AbsolutePath.TrimStart('/')),
            };

            return string.IsNullOrEmpty(info.Key) ? null : info;
        }
        #endregion
    }
}
