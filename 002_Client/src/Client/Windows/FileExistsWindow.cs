using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using System;
using System.Linq;

namespace Client.Windows
{
    /// <summary>
    /// Tells that a file already exists and asks what to do with it; the choices listed in exclude are not offered.
    /// </summary>
    public class FileExistsWindow : BaseModalDialog
    {
        #region Widgets

        [Gtk.Builder.Object] private readonly Gtk.Label lblFileName;
        [Gtk.Builder.Object] private readonly Gtk.Button btnOverwrite;
        [Gtk.Builder.Object] private readonly Gtk.Button btnRename;
        [Gtk.Builder.Object] private readonly Gtk.Button btnSkip;
        [Gtk.Builder.Object] private readonly Gtk.Button btnCancel;

        #endregion

        public FileExistsWindow(string filename, params FileExistsResult[] exclude) : this(filename, exclude, BuilderHelper.CreateBuilder())
        {
        }

        private FileExistsWindow(string filename, FileExistsResult[] exclude, Gtk.Builder builder) : base(builder.GetRawOwnedObject("FileExistsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.lblFileName.Text = filename ?? string.Empty;
            this.Result = FileExistsResult.Cancel;

            exclude ??= new FileExistsResult[0];
            this.btnOverwrite.Visible = !exclude.Contains(FileExistsResult.Overwrite);
            this.btnRename.Visible = !exclude.Contains(FileExistsResult.Rename);
            this.btnSkip.Visible = !exclude.Contains(FileExistsResult.Skip);
            this.btnCancel.Visible = !exclude.Contains(FileExistsResult.Cancel);
        }

        public FileExistsResult Result { get; private set; }

        private void Choose(FileExistsResult result, Gtk.ResponseType response)
        {
            this.Result = result;
            this.Respond(response);
            this.Hide();
        }

        #region Events

        private void OnBtnOverwriteClicked(object sender, EventArgs args)
        {
            this.Choose(FileExistsResult.Overwrite, Gtk.ResponseType.Ok);
        }

        private void OnBtnRenameClicked(object sender, EventArgs args)
        {
            this.Choose(FileExistsResult.Rename, Gtk.ResponseType.Ok);
        }

        private void OnBtnSkipClicked(object sender, EventArgs args)
        {
            this.Choose(FileExistsResult.Skip, Gtk.ResponseType.Ok);
        }

        private void OnBtnCancelClicked(object sender, EventArgs args)
        {
            this.Choose(FileExistsResult.Cancel, Gtk.ResponseType.Cancel);
        }

        #endregion
    }
}
