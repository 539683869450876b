/*
 * General three-button message dialog with an optional image, optional informative text and
 * optional custom button labels. Each button handler responds with Yes, No or Cancel and then
 * hides the dialog.
 */
using System;
using Gdk;
using Gtk;
using Client.Helpers;
using Image = Daldevel.Drawing.Image;
using Image2 = Gdk.Pixbuf;

namespace Client.Windows.Messages
{
	public class YesNoCancelMessageDialog : BaseModalDialog
    {
        [Builder.Object] private readonly Gtk.Button butYes;
        [Builder.Object] private readonly Gtk.Button butNo;
        [Builder.Object] private readonly Gtk.Button butCancel;
        [Builder.Object] private readonly Gtk.Image imgDialog;
        [Builder.Object] private readonly Gtk.Label lblMessage;
        [Builder.Object] private readonly Gtk.Label lblInformative;
		
        public YesNoCancelMessageDialog(Image image, string message, string yesText, string noText, string cancelText, string informativeText = null) : this(image, message, yesText, noText, cancelText, informativeText, BuilderHelper.CreateBuilder()) { }

        /// <summary>
        /// Passes null labels so the builder's default button texts stay, and empty informative
        /// text so lblInformative is not made visible.
        /// </summary>
        public YesNoCancelMessageDialog(Image image, string message) : this(image, message, null, null, null, string.Empty, BuilderHelper.CreateBuilder()) { }

        private YesNoCancelMessageDialog(Image image, string message, string yesText, string noText, string cancelText, string informativeText, Builder builder) : base(builder.GetRawOwnedObject("YesNoCancelMessageDialog")) 
        { 
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // A null image keeps whatever image the builder defined; otherwise the drawing image
            // is converted to a Gdk Pixbuf by explicit cast.
            if (image != null)
            {
                imgDialog.Pixbuf = (Image2)image;
            }

			lblMessage.Text = message;

            // The informative label is made visible only when text is given; the constructor never
            // hides it.
            if (!string.IsNullOrEmpty(informativeText)) {
                lblInformative.Visible = true;
                lblInformative.Text = informativeText;
            }

            // Only a null label text keeps the default; an empty string replaces the button label
            // with an empty one.
            if(yesText != null)
            {
                butYes.Label = yesText;
            }

            if(noText != null)
            {
                butNo.Label = noText;
            }

            if(cancelText != null)
            {
                butCancel.Label = cancelText;
            }
        }

        private void OnYes(object sender, EventArgs args)
        {
            Respond(ResponseType.Yes);
            Hide();
        }

        private void OnNo(object sender, EventArgs args)
        {
            Respond(ResponseType.No);
            Hide();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }
	}
}
