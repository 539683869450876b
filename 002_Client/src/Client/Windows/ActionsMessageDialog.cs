using Client.Helpers;
using Daldevel.RemoteDesktopManager.Services;
using System;

namespace Client.Windows
{
    /// <summary>
    /// A message with one button per action; Run returns the index of the button chosen.
    /// </summary>
    public class ActionsMessageDialog : BaseModalDialog
    {
        #region Widgets

        [Gtk.Builder.Object] private readonly Gtk.Image imgDialog;
        [Gtk.Builder.Object] private readonly Gtk.Label lblMessage;
        [Gtk.Builder.Object] private readonly Gtk.ButtonBox boxButtons;

        #endregion

        public ActionsMessageDialog(Daldevel.Drawing.Image image, string message, params string[] buttons) : this(image, message, buttons, BuilderHelper.CreateBuilder())
        {
        }

        private ActionsMessageDialog(Daldevel.Drawing.Image image, string message, string[] buttons, Gtk.Builder builder) : base(builder.GetRawOwnedObject("ActionsMessageDialog"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            if (image != null)
            {
                this.imgDialog.Pixbuf = image.ToPixbuf();
            }

            this.lblMessage.Text = message ?? string.Empty;

            for (int i = 0; i < (buttons?.Length ?? 0); i++)
            {
                int response = i;
                Gtk.Button button = new Gtk.Button(buttons[i]);
                button.Clicked += (sender, args) => this.OnActionClicked(response);
                button.Show();
                this.boxButtons.Add(button);
            }
        }

        #region Events

        private void OnActionClicked(int index)
        {
            this.Respond(index);
            this.Hide();
        }

        #endregion
    }
}
