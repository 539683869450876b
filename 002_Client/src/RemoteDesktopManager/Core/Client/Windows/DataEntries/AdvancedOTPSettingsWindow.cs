/*
 * Modal dialog for three OTP options: code size, hash algorithm and time step. The constructor
 * loads the UI, binds the builder widgets to the fields, translates the labels and fills both
 * combo boxes with localized enum members. Each enum property reads the active row's value column
 * and writes by walking the model until a row holding the requested value is found.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Gtk;

namespace Client.Windows.DataEntries
{
    public class AdvancedOTPSettingsWindow : BaseModalDialog
    {
        /// <summary>
        /// Index of the model column that holds the enum value of each row; both getters and
        /// setters read this column.
        /// </summary>
        const int COMBOBOX_COLUMN_VALUE = 1;


        [Builder.Object]
        private readonly ComboBox cbCodeSize;
        [Builder.Object]
        private readonly ComboBox cbHashAlgorithm;
        [Builder.Object]
        private readonly SpinButton sbTimeStep;

        /// <summary>
        /// Builds the UI from the builder resource and hands it to the private constructor.
        /// </summary>
        public AdvancedOTPSettingsWindow() : this( BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/DataEntries/AdvancedOTPSettingsWindow.cs"))
        {
        }

        private AdvancedOTPSettingsWindow(Builder builder) :
            base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect must run first: it fills the [Builder.Object] fields that the populate
            // calls below use.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The predicate matches the Default member of each enum.
            EnumHelper.PopulateLocalized<OTPCodeSize>(this.cbCodeSize,x => x == OTPCodeSize.Default);
            EnumHelper.PopulateLocalized<OTPHashAlgorithm>(this.cbHashAlgorithm, x => x == OTPHashAlgorithm.Default);
        }
        
        public OTPCodeSize OTPCodeSize
        {
            get
            {
                // With no active row the getter returns Default, so callers never see an unset
                // value.
                if (this.cbCodeSize.GetActiveIter(out TreeIter iter))
                {
                    return (OTPCodeSize)this.cbCodeSize.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return OTPCodeSize.Default;
            }
            set
            {
                // Foreach stops when the callback returns true and continues on false. A row whose
                // value is not an OTPCodeSize ends the walk, and if no row matches, the current
                // selection is left as it was.
                this.cbCodeSize.Model.Foreach((model, path, iter) =>
                {
                    OTPCodeSize codeSize;
                    object o = model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                    if (o is OTPCodeSize)
                        codeSize = (OTPCodeSize) o;
                    else
                        return true;

                    if (codeSize != value)
                        return false;

                    this.cbCodeSize.SetActiveIter(iter);

                    return true;
                });
            }
        }

        public OTPHashAlgorithm OTPHashAlgorithm
        {
            get
            {
                if (this.cbHashAlgorithm.GetActiveIter(out TreeIter iter))
                {
                    return (OTPHashAlgorithm)this.cbHashAlgorithm.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return OTPHashAlgorithm.Default;
            }
            set
            {
                // Same walk as the code size setter: a non-matching row continues, and a match or
                // a non-enum value stops.
                this.cbHashAlgorithm.Model.Foreach((model, path, iter) =>
                {
                    OTPHashAlgorithm hashAlgoritm;
                    object o = model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                    if (o is OTPHashAlgorithm)
                        hashAlgoritm = (OTPHashAlgorithm) o;
                    else
                        return true;

                    if (hashAlgoritm != value)
                        return false;

                    this.cbHashAlgorithm.SetActiveIter(iter);

                    return true;
                });
            }
        }

        /// <summary>
        /// The spin button holds a double. The getter reads it as an int, and the setter stores the
        /// int, which the spin button keeps within its adjustment range.
        /// </summary>
        public int OTPTimeStep
        {
            get
            {
                return this.sbTimeStep.ValueAsInt;
            }
            set
            {
                this.sbTimeStep.Value = value;
            }
        }
    }
}
