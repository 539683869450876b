/*
 * Provides a reusable prompt for a name. Callers set its title, image, label and masking through
 * write-only properties, and can set an old name to start from. The Ok button is enabled only when
 * the text is non-empty and differs from the old name. This state is computed at construction and
 * again on each text change.
 */
using Client.Helpers;
using Gtk;
using System;

namespace Client.Windows
{
    public class NewNameWindow : BaseModalDialog
    {
        #region Widgets 

        [Builder.ObjectAttribute] private readonly Image imgTitle;
        [Builder.ObjectAttribute] private readonly Label lblTitle;
        [Builder.ObjectAttribute] private readonly Label lblName;
        [Builder.ObjectAttribute] private readonly Entry txtName;
        [Builder.ObjectAttribute] private readonly Button butOk;

        #endregion

        /// <summary>
        /// Starts empty, so when no OldName is set, any non-empty text enables Ok.
        /// </summary>
        private string oldName = String.Empty;

        public NewNameWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private NewNameWindow(Builder builder) : base(builder.GetRawOwnedObject("NewNameWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            SetControlStates();
        }

        #region Properties

        public string HeaderTitle
        {
            set => lblTitle.Text = value;
        }

        public Gdk.Pixbuf HeaderImage
        {
            set => imgTitle.Pixbuf = value;
        }

        public bool HideText
        {
            // True sets the entry's Visibility to false, which makes Gtk show the characters
            // masked.
            set => txtName.Visibility = !value;
        }

        public string Label
        {
            set => lblName.Text = value;
        }

        public string NewName => txtName.Text;

        public string OldName
        {
            get => oldName;
            // oldName is stored before the entry text is set, so any state update triggered by the
            // change already compares against the new value. This leaves Ok disabled until the
            // user types a different name.
            set
            {
                oldName = value;
                txtName.Text = value;
            }
        }

        #endregion

        #region Methods

        private void SetControlStates()
        {
            // Example: with OldName "alpha", the text "alpha" or "" disables Ok, and "alpha2"
            // enables it.
            butOk.Sensitive = !string.IsNullOrEmpty(txtName.Text) && txtName.Text != this.oldName;
        }

        #endregion

        #region Events

        private void OnTextChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        #endregion
    }
}
