using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// The logs page of a session entry's settings: the comments asked for when it opens and closes.
    /// </summary>
    public class ConnectionSessionLogSettingsView : BaseConnectionSettingsView
    {
        #region Fields
        [Builder.Object] private readonly CheckButton chkWarnIfAlreadyOpened;
        [Builder.Object] private readonly CheckButton chkOpenCommentPrompt;
        [Builder.Object] private readonly CheckButton chkOpenCommentIsRequired;
        [Builder.Object] private readonly CheckButton chkCloseCommentPrompt;
        [Builder.Object] private readonly CheckButton chkCloseCommentIsRequired;
        private readonly Connection connection;
        #endregion

        #region Constructors
        public ConnectionSessionLogSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionSessionLogSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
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
            this.connection.Events.WarnIfAlreadyOpened = this.chkWarnIfAlreadyOpened.Active;
            this.connection.Events.OpenCommentPrompt = this.chkOpenCommentPrompt.Active;
            this.connection.Events.OpenCommentIsRequired = this.chkOpenCommentIsRequired.Active;
            this.connection.Events.CloseCommentPrompt = this.chkCloseCommentPrompt.Active;
            this.connection.Events.CloseCommentIsRequired = this.chkCloseCommentIsRequired.Active;
            return true;
        }

        private void LoadSettings()
        {
            this.chkWarnIfAlreadyOpened.Active = this.connection.Events.WarnIfAlreadyOpened;
            this.chkOpenCommentPrompt.Active = this.connection.Events.OpenCommentPrompt;
            this.chkOpenCommentIsRequired.Active = this.connection.Events.OpenCommentIsRequired;
            this.chkCloseCommentPrompt.Active = this.connection.Events.CloseCommentPrompt;
            this.chkCloseCommentIsRequired.Active = this.connection.Events.CloseCommentIsRequired;
        }
        #endregion
    }
}
