/*
 * A modal dialog that collects a single two-factor code in one text entry and exposes it through
 * Code.
 */
using Client.Helpers;
using System;

namespace Client.Windows
{
	public class SecretServerTwoFactorWindow : BaseModalDialog
	{
		#pragma warning disable CS0649
		[Gtk.Builder.Object] Gtk.Entry txtCode;
		#pragma warning restore CS0649				

		public SecretServerTwoFactorWindow() : this(BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/SecretServerTwoFactorWindow.cs"))
		{
		}
        
		private SecretServerTwoFactorWindow(Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        /// <summary>
        /// Returns the entry text exactly as typed, with no trimming and no check for an empty
        /// value.
        /// </summary>
        public string Code
        {
			get
            {
				return txtCode.Text;
            }
        }
	}
}
