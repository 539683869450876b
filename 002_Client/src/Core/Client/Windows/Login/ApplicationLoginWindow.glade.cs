using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Gtk;
using Action = System.Action;

namespace Client.Windows.Login
{
    public partial class ApplicationLoginWindow
    {
        private ApplicationLoginWindow(Action workload, Builder builder) : base(builder.GetRawOwnedObject("ApplicationLoginWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butPasswordVisibility") as Button);
            this.workload = workload;

            this.sgPassword.Widgets.ForEach(widget => widget.Visible = LockService.CanLockWithApplicationPassword);
            this.SetControlStates();
        }
    }
}
