using System;
using System.Collections.Generic;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Lists the changes made offline before they are sent to the data source; OK accepts them all.
    /// </summary>
    public class SyncOfflineChangesWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Button btnGoOffline;
        [Builder.Object] private readonly ListStore storeChanges;

        private readonly List<OfflineChange> changes;
        #endregion

        #region Constructor
        public SyncOfflineChangesWindow(List<OfflineChange> changes) : this(changes, BuilderHelper.CreateBuilder())
        {
        }

        private SyncOfflineChangesWindow(List<OfflineChange> changes, Builder builder) : base(builder.GetRawOwnedObject("SyncOfflineChangesWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.changes = changes ?? new List<OfflineChange>();
            foreach (OfflineChange change in this.changes)
            {
                var connection = change.Offline ?? change.Live;
                this.storeChanges.AppendValues(connection?.Name ?? string.Empty, connection?.Group ?? string.Empty);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Whether the user may stay offline instead of sending the changes.
        /// </summary>
        public bool ShowGoOffline
        {
            get { return this.btnGoOffline.Visible; }
            set { this.btnGoOffline.Visible = value; }
        }
        #endregion

        #region UI Events
        private void OnGoOffline(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            this.changes.ForEach(change => change.Accept = true);
            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}
