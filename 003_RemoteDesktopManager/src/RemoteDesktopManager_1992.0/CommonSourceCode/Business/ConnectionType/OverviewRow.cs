/*
 * Defines a labelled overview row and subclasses that add a link with a button image, a keyword
 * list, an encrypted password or a spacer.
 */
using System;
using System.Security;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class OverviewRow
    {
        public string ClassName;
        public string Icon;
        public string Label;
        public string Value;
    }

    public class OverviewRowHref : OverviewRow
    {
        public string ButtonSvg;
        public string Href;
    }

    public class OverviewRowKeyword : OverviewRow
    {
        public string[] Keywords;
    }

    public class OverviewRowPassword : OverviewRow
    {
        public bool AllowRevealPassword;

        public string EncryptedData;

        public string ID;

        public OverviewRowPassword(string label, string value, SecureString password, bool allowReveal)
        {
            ClassName = "Password";
            Label = label;
            Value = value;
            ID = Guid.NewGuid().ToString();
            // The HTML-encoded value, not the raw one, is encrypted with the password's plain
            // string as key, so decrypting EncryptedData yields encoded text; each row gets a
            // fresh GUID as its ID.
            EncryptedData = UnsafeEncryptionUtils.GibberishAesEncrypt(HtmlUtils.HtmlEncode(Value), StringUtils.FromSecureString(password));
            AllowRevealPassword = allowReveal;
        }
    }

    public class OverviewRowSpace : OverviewRow
    {
        public OverviewRowSpace()
        {
            // A spacer is marked only by this fixed value; ClassName, Label and Icon are left
            // null.
            Value = "Space";
        }
    }
}
