using System;
using Gtk;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Copies text to the clipboard; a secret is cleared from it after a while unless something else was copied meanwhile.
    /// </summary>
    public static class ClipboardManager
    {
        #region Constants
        public const uint SecureClearDelayMilliseconds = 30000;
        #endregion

        #region Properties
        private static Clipboard Clipboard => Clipboard.Get(Gdk.Selection.Clipboard);
        #endregion

        #region Methods
        public static bool Copy(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            Clipboard.Text = text;
            return true;
        }

        public static bool Copy(string text, bool clearAfterDelay)
        {
            return clearAfterDelay ? CopySecure(text) : Copy(text);
        }

        public static bool CopySecure(string text, bool clearAfterDelay = true)
        {
            if (!Copy(text))
            {
                return false;
            }

            if (clearAfterDelay)
            {
                GLib.Timeout.Add(SecureClearDelayMilliseconds, () =>
                {
                    if (Clipboard.WaitForText() == text)
                    {
                        Clipboard.Text = string.Empty;
                    }

                    return false;
                });
            }

            return true;
        }

        public static string GetText()
        {
            return Clipboard.WaitForText() ?? string.Empty;
        }

        public static bool CopySecure(string[] texts)
        {
            if (texts == null || texts.Length == 0)
            {
                return false;
            }

            return CopySecure(string.Join(Environment.NewLine, texts));
        }
        #endregion
    }
}
