using Client.Helpers;
using Gtk;
using System;

namespace Client.Windows
{
    /// <summary>
    /// Shows the comparison of two versions of an entry, as the HTML text that the comparison gives.
    /// </summary>
    public class CompareWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly TextView txtCompare;
        #endregion

        #region Constructor
        public CompareWindow(string html) : this(html, BuilderHelper.CreateBuilder())
        {
        }

        private CompareWindow(string html, Builder builder) : base(builder.GetRawOwnedObject("CompareWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtCompare.Buffer.Text = html ?? string.Empty;
        }
        #endregion

        #region Properties
        #endregion

        #region UI Events
        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}
