using Client.Helpers;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Shown while a port knocking sequence runs; cancelling it ends the sequence.
    /// </summary>
    public class WaitingForPortKnockWindow : BaseModalDialog
    {
        #region Constructors
        public WaitingForPortKnockWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private WaitingForPortKnockWindow(Builder builder) : base(builder.GetRawOwnedObject("WaitingForPortKnockWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion
    }
}
