/*
 * Keeps passphrases for password-safe files in a process-wide dictionary keyed by file name,
 * prompting the user only on the first request for each file.
 */
using Daldevel.RemoteDesktopManager.AddOn.Controls;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class PassphrasePasswordSafeResolver
    {
        /// <summary>
        /// Static, so entries last until RemoveDatabase is called for the file. Keys compare
        /// case-sensitively, so paths differing only in case are prompted separately.
        /// </summary>
        private static readonly Dictionary<string, string> databaseList = new Dictionary<string, string>();

        public static string GetPassPhrase(string passwordSafeFileName)
        {
            if (string.IsNullOrEmpty(passwordSafeFileName))
            {
                return null;
            }

            string tmp;
            if (databaseList.TryGetValue(passwordSafeFileName, out tmp))
            {
                return tmp;
            }

            tmp = Kernel.UIService.ShowLoginPassword();
            // An empty or cancelled prompt is not cached, so the next call asks again.
            if (string.IsNullOrEmpty(tmp))
            {
                return null;
            }
            // Removing before adding replaces any existing entry, since Dictionary.Add throws on
            // an existing key.
            databaseList.Remove(passwordSafeFileName);
            databaseList.Add(passwordSafeFileName, tmp);
            return tmp;
        }

        /// <summary>
        /// Drops the cached passphrase so that the next GetPassPhrase call prompts again.
        /// </summary>
        public static void RemoveDatabase(string passwordSafeFileName)
        {
            if (databaseList.ContainsKey(passwordSafeFileName))
            {
                databaseList.Remove(passwordSafeFileName);
            }
        }
    }
}
