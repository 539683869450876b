/*
 * Shows the advanced preference page. The constructor builds its widgets from a builder
 * definition. It then fills the check boxes and the local log record type combo from the shared
 * options object. Save writes the edited values back into that same object.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Preferences.AdvancedPreferences
{
    public class AdvancedPreferencesView : BasePreferencesView, ISettingPage
    {
        [Builder.ObjectAttribute] private readonly ComboBox cbLogTypes;

        [Builder.ObjectAttribute] private readonly CheckButton chkAllowMultipleInstances;
        [Builder.ObjectAttribute] private readonly CheckButton chkAutoCloseTabOnDisconnect;
        [Builder.ObjectAttribute] private readonly CheckButton chkUseSecretServerLegacyInterface;
        [Builder.ObjectAttribute] private readonly CheckButton chkDisableLogoffConfirmationMessage;


        public AdvancedPreferencesView() : this(BuilderHelper.CreateBuilder(@"/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Preferences/AdvancedPreferences/AdvancedPreferencesView.cs"))
        {
        }

        private AdvancedPreferencesView(Builder builder) : base(builder.GetRawOwnedObject("AdvancedPreferencesView"))
        {
            // Autoconnect fills every field marked with Builder.ObjectAttribute, so reading those
            // fields before this line would find them null.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.Name = "advancedPreferences";
            Title = UIResources.lblAdvanced;

            chkAllowMultipleInstances.Active = OptionManager.Options.AllowMultiInstance;

            chkAutoCloseTabOnDisconnect.Active = OptionManager.Options.AutoCloseTabOnDisconnect;

            // The predicate picks which enum entry becomes the active row: the one equal to the
            // saved LocalLogRecord value.
            EnumHelper.PopulateLocalized<LocalLogRecordType>(this.cbLogTypes, (value) =>
            {
                return value == OptionManager.Options.LocalLogRecord;
            });
        }

        public bool Save()
        {
            OptionManager.Options.AllowMultiInstance = chkAllowMultipleInstances.Active;

            OptionManager.Options.AutoCloseTabOnDisconnect = chkAutoCloseTabOnDisconnect.Active;

            // With no active row the saved log type is left unchanged. Column 1 of the model is
            // read back as the LocalLogRecordType value.
            if (this.cbLogTypes.GetActiveIter(out TreeIter recordTypeIter))
            {
                OptionManager.Options.LocalLogRecord = (LocalLogRecordType)this.cbLogTypes.Model.GetValue(recordTypeIter, 1);
            }

            // Always reports success, so the caller never gets a refusal from this page.
            return true;
        }
    }
}
