using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The Daldevel account (Lucid) secrets of this device: its device key, kept in the sensitive options, and the refresh token of each user, kept in a file beside them.
    /// </summary>
    public static class LucidService
    {
        #region Fields
        private static readonly object SyncRoot = new object();

        private static Dictionary<string, string> refreshTokens;
        #endregion

        #region Properties
        private static string RefreshTokensFileName => Path.ChangeExtension(FileService.CurrentOptionFileName, ".lucid.json");
        #endregion

        #region Methods
        public static void AddRefreshToken(string username, string refreshToken)
        {
            lock (SyncRoot)
            {
                LoadRefreshTokens()[NormalizeUsername(username)] = refreshToken;
                SaveRefreshTokens();
            }
        }

        public static LucidDeviceKey GetDeviceKey()
        {
            return OptionService.OptionSensitive.DeviceKey;
        }

        public static LucidDeviceKey GetOrSetDeviceKey()
        {
            var deviceKey = GetDeviceKey();

            if (deviceKey == null)
            {
                var key = new byte[32];
                using (var rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(key);
                }

                deviceKey = new LucidDeviceKey
                {
                    Id = Guid.NewGuid().ToString(),
                    Key = key.EncodeToBase64UrlString()
                };
                OptionService.OptionSensitive.DeviceKey = deviceKey;
                OptionService.SaveOptionsSensitive();
            }

            return deviceKey;
        }

        public static string GetRefreshToken(string username)
        {
            lock (SyncRoot)
            {
                return LoadRefreshTokens().TryGetValue(NormalizeUsername(username), out var refreshToken) ? refreshToken : null;
            }
        }

        public static void RemoveRefreshToken(string username)
        {
            lock (SyncRoot)
            {
                if (LoadRefreshTokens().Remove(NormalizeUsername(username)))
                {
                    SaveRefreshTokens();
                }
            }
        }

        private static Dictionary<string, string> LoadRefreshTokens()
        {
            if (refreshTokens == null)
            {
                refreshTokens = File.Exists(RefreshTokensFileName)
                    ? JsonManager.LoadObjectFromString<Dictionary<string, string>>(File.ReadAllText(RefreshTokensFileName)) ?? new Dictionary<string, string>()
                    : new Dictionary<string, string>();
            }

            return refreshTokens;
        }

        private static string NormalizeUsername(string username)
        {
            return (username ?? string.Empty).Trim().ToLowerInvariant();
        }

        private static void SaveRefreshTokens()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(RefreshTokensFileName));
            File.WriteAllText(RefreshTokensFileName, JsonManager.SaveObjectToString(refreshTokens));
        }
        #endregion
    }
}
