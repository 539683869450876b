/*
 * Base for factor setup dialogs that stores whether configuration may be deferred; subclasses may
 * change it later.
 */
using System;

namespace Client.Windows.TwoFactorAuthentication
{
    public abstract class TwoFactorWindow : BaseModalDialog
    {
        protected TwoFactorWindow(bool canConfigureLater, IntPtr handle)
            : base(handle)
        {
            this.CanConfigureLater = canConfigureLater;
        }

        public bool CanConfigureLater { get; protected set; }
    }
}
