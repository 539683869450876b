/*
 * A table that is itself an overview row: a header array and a jagged grid of cells. Each cell is
 * either plain text, optionally bold, or a password cell that carries encrypted data.
 */
using System;
using System.Security;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class OverviewTable : OverviewRow
    {
        public string[] Headers;

        /// <summary>
        /// Jagged, so nothing here ties a row's length to the number of headers.
        /// </summary>
        public Entry[][] Rows;

        public class Entry
        {
            public bool AllowRevealPassword;

            public bool Bold;

            public string EncryptedData;

            public bool IsPassword;

            public string Value;

            public string ID;

            public Entry(string value, bool bold = false)
            {
                Value = value;
                Bold = bold;
            }

            public Entry(string value, SecureString password, bool allowReveal)
            {
                Value = value;
                IsPassword = true;
                ID = Guid.NewGuid().ToString();
                // As in password rows, the HTML-encoded value is encrypted with the password as
                // key, and the plain text stays in Value.
                EncryptedData = UnsafeEncryptionUtils.GibberishAesEncrypt(HtmlUtils.HtmlEncode(Value), StringUtils.FromSecureString(password));
                AllowRevealPassword = allowReveal;
            }
        }
    }
}
