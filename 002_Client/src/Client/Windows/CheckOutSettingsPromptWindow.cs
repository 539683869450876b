using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Asks for the comment and the duration of a check-out of an entry.
    /// </summary>
    public class CheckOutSettingsPromptWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Label lblConnectionName;
        [Builder.Object] private readonly Entry txtComment;
        [Builder.Object] private readonly SpinButton spnExpirationMinutes;
        #endregion

        #region Constructors
        public CheckOutSettingsPromptWindow(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private CheckOutSettingsPromptWindow(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("CheckOutSettingsPromptWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.lblConnectionName.Text = connection?.Name ?? string.Empty;
        }
        #endregion

        #region Properties
        public string Comment => this.txtComment.Text;

        public int ExpirationMinutes => this.spnExpirationMinutes.ValueAsInt;
        #endregion
    }
}
