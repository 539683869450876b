/*
 * Shows one file-system item as a FlowBox tile and reports mouse and drag events on it to the
 * owner through events. The constructor picks the icon and label from the object's runtime type.
 * The handlers filter by mouse button before raising LeftClicked or RightClicked.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Views.Controls {
    public class FileEntry : Gtk.FlowBoxChild {
        #region Variables
        [Gtk.Builder.Object] private readonly Gtk.Image imgFile = null;
        [Gtk.Builder.Object] private readonly Gtk.Label lblName = null;
        [Gtk.Builder.Object] private readonly Gtk.EventBox eventBox = null;
        #endregion

        #region Constructors
        public FileEntry(object file) : this(file, BuilderHelper.CreateBuilder(@"Views/Controls/FileEntry.cs")) { }

        private FileEntry(object file, Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainView")) {
            builder.Autoconnect(this);

            // Only DirectoryInfo and FileInfo are handled. Any other object leaves File null and
            // the icon and label as loaded.
            switch (file) {
                case System.IO.DirectoryInfo directory:
                    File = directory;
                    imgFile.Pixbuf = ImageResources.GroupFolderLarge.ToPixbuf();
                    lblName.Text = directory.Name;
                    lblName.TooltipText = directory.Name;
                    break;

                case System.IO.FileInfo fileInfo: {
                    File = fileInfo;
                    imgFile.Pixbuf = ImageResources.RibbonDocumentLarge.ToPixbuf();
                    lblName.Text = fileInfo.Name;
                    lblName.TooltipText = fileInfo.Name;
                    break;
                }
            }
        }
        #endregion

        public event Action<FileEntry, Gtk.ButtonReleaseEventArgs> RightClicked;

        public event Action<FileEntry, Gtk.ButtonPressEventArgs> LeftClicked;

        public event Action<FileEntry, Gtk.DragDropArgs> DragReceived;

        public Gtk.EventBox EventBox => eventBox;

        public object File { get; }

        /// <summary>
        /// ConnectBefore runs these handlers ahead of the widget's default handlers. Button 3 is
        /// the right button, so other releases are ignored.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnButtonReleased(object sender, Gtk.ButtonReleaseEventArgs args) {
            if (args.Event.Button != 3) {
                return;
            }

            RightClicked?.Invoke(this, args);
        }

        /// <summary>
        /// Reacts on press, not release, and only for button 1, the left button.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnButtonPressed(object sender, Gtk.ButtonPressEventArgs args) {
            if (args.Event.Button != 1) {
                return;
            }

            LeftClicked?.Invoke(this, args);
        }

        /// <summary>
        /// Every drop is forwarded without filtering, and the receiver decides what to accept.
        /// </summary>
        [GLib.ConnectBefore]
        private void OnDragDrop(object sender, Gtk.DragDropArgs args) {
            DragReceived?.Invoke(this, args);
        }
    }
}
