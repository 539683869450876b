/*
 * Modal dialog for choosing the iteration count of the application password, backed by a spin
 * button. A caller sets Iterations before Run and reads it back after an OK response.
 */
using Client.Helpers;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Preferences.SecurityPreferences
{
    public class AdvancedApplicationPasswordWindow : BaseModalDialog
    {
        [Builder.ObjectAttribute] private readonly SpinButton numIterations;

        public AdvancedApplicationPasswordWindow() : this(BuilderHelper.CreateBuilder(@"/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Preferences/SecurityPreferences/AdvancedApplicationPasswordWindow.cs"))
        {

        }

        private AdvancedApplicationPasswordWindow(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public int Iterations
        {
            get { return numIterations.ValueAsInt; }
            set
            {
                // Values outside the spin button's adjustment range are ignored, so the spin
                // button keeps its current value.
                if (value >= numIterations.Adjustment.Lower && value <= numIterations.Adjustment.Upper)
                {
                    numIterations.Value = value;
                }
            }
        }
    }
}
