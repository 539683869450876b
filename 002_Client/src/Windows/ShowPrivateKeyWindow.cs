/*
 * Shows private key text in a text view that callers fill and read through PrivateKeyData, and
 * copies it to the clipboard on request.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Runtime;
using Daldevel.RemoteDesktopManager.Webview;
using Daldevel.RemoteDesktopManager.Windows;
using Daldevel.Utils;
using Gtk;
using Client.Helpers;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class ShowPrivateKeyWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly TextView txtPrivateKeyData;

        public String PrivateKeyData
        {
            get => this.txtPrivateKeyData.Buffer.Text;
            set => this.txtPrivateKeyData.Buffer.Text = value;
        }

        public ShowPrivateKeyWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private ShowPrivateKeyWindow(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
        }

        private void OnCopy(object sender, EventArgs args)
        {
            // Confirmation is shown only when the clipboard copy reports success.
            if (ClipboardManager.Copy(this.PrivateKeyData, true))
            {
                UIManager.ShowMessage(MsgResources.PrivateKeyCopiedToClipboard);
            }
        }
    }
}
