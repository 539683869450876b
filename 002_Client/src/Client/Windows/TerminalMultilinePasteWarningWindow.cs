/*
 * Warns before multi-line clipboard text is pasted. It shows that text in a text view whose
 * scrolled area the details button toggles. Callers read back the buffer contents through
 * Clipboard and the state of the "disable this warning" check.
 */
using Client.Helpers;
using Gtk;
using System;

namespace Client.Windows
{
    public class TerminalMultilinePasteWarningWindow : BaseModalDialog
    {
        #region Widgets 

        [Builder.ObjectAttribute] private readonly Button butDetails;
        [Builder.ObjectAttribute] private readonly TextView txtDetails;
        [Builder.ObjectAttribute] private readonly ScrolledWindow scrolledWindow;
        [Builder.ObjectAttribute] private readonly CheckButton chkDisableThisWarning;

        #endregion

        public TerminalMultilinePasteWarningWindow(String clipboard) : this(clipboard, BuilderHelper.CreateBuilder())
        {
        }

        private TerminalMultilinePasteWarningWindow(String clipboard, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Fills the buffer once at construction; later reads go through the buffer, not this
            // argument.
            txtDetails.Buffer.Text = clipboard;
        }

        public Boolean DisableThisWarning => this.chkDisableThisWarning.Active;

        /// <summary>
        /// Returns the buffer's text at the time it is read, not the constructor argument, so it
        /// reflects whatever the view holds then.
        /// </summary>
        public String Clipboard => txtDetails.Buffer.Text;

        #region Events

        private void OnDetails(object sender, EventArgs args)
        {
            // Each click flips the details area between shown and hidden.
            scrolledWindow.Visible = !scrolledWindow.Visible;
        }

        #endregion
    }
}
