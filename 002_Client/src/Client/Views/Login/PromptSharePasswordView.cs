using Client.Helpers;
using Gtk;

namespace Client.Views.Login
{
    /// <summary>
    /// Asks for the passphrase of a shared password.
    /// </summary>
    public class PromptSharePasswordView : Client.Windows.BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtPassphrase;
        #endregion

        #region Constructors
        public PromptSharePasswordView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private PromptSharePasswordView(Builder builder) : base(builder.GetRawOwnedObject("PromptSharePasswordView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        public string Passphrase => this.txtPassphrase.Text;
        #endregion
    }
}
