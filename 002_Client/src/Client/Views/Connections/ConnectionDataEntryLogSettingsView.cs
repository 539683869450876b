using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// The logs page of a data entry's settings: the comment asked for when it is viewed.
    /// </summary>
    public class ConnectionDataEntryLogSettingsView : BaseConnectionSettingsView
    {
        #region Fields
        [Builder.Object] private readonly CheckButton chkOpenCommentPrompt;
        [Builder.Object] private readonly CheckButton chkOpenCommentIsRequired;
        private readonly Connection connection;
        #endregion

        #region Constructors
        public ConnectionDataEntryLogSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionDataEntryLogSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;
            this.LoadSettings();
        }
        #endregion

        #region Methods
        public override bool Save()
        {
            this.connection.Events.OpenCommentPrompt = this.chkOpenCommentPrompt.Active;
            this.connection.Events.OpenCommentIsRequired = this.chkOpenCommentIsRequired.Active;
            return true;
        }

        private void LoadSettings()
        {
            this.chkOpenCommentPrompt.Active = this.connection.Events.OpenCommentPrompt;
            this.chkOpenCommentIsRequired.Active = this.connection.Events.OpenCommentIsRequired;
        }
        #endregion
    }
}
