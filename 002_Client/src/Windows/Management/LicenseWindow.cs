/*
 * Modal dialog that edits a DataSourceLicense on a Gtk Stack of pages. The general settings page
 * is always present; the assigned-users page is built only for licenses that are not modules.
 * While the dialog is being built it registers with OptionChangeManager as a dispatcher, and after
 * the pages are in place it signals that it is ready. From then on it relays option changes from
 * one page to the other pages. On OK both pages validate before the serial and auto-assign values
 * are copied onto the license, and callers can then read ModifiedUsers.
 */
using System;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Management.License;
using Stack = Gtk.Stack;

namespace Client.Windows.Management
{
    public class LicenseWindow : BaseModalDialog, IOptionChangeDispatcher
    {
        #region Constants

        /// <summary>
        /// Stack child names used to add and select pages; ASSIGNED_TO is also used when
        /// DispatchSignal adds the users page later.
        /// </summary>
        private const string GENERAL = "general";
        private const string ASSIGNED_TO = "assignedTo";

        #endregion

        #region Fields
        
        [Builder.Object] private readonly Stack stack;

        private readonly DataSourceLicense license;

        private LicenseGeneralSettingsView licenseGeneralSettingsView;
        private LicenseAssignUserSettingsView licenseAssignUserSettingsView;

        #endregion


        #region Constructors

        /// <summary>
        /// SignalDispatcherReady runs in this body, after the chained constructor has autoconnected
        /// the builder and added the pages.
        /// </summary>
        public LicenseWindow(ISecurityManager manager, DataSourceLicense license, LicenseEditMethod licenseEditMethod = LicenseEditMethod.Unknown) : this(manager, license, BuilderHelper.CreateBuilder(), licenseEditMethod)
        {
			OptionChangeManager.SignalDispatcherReady(this);
        }

        /// <summary>
        /// Autoconnect must come first, because the Builder.Object field stack is only filled by it
        /// and is used below.
        /// </summary>
        private LicenseWindow(ISecurityManager manager, DataSourceLicense license, Builder builder, LicenseEditMethod licenseEditMethod = LicenseEditMethod.Unknown) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            OptionChangeManager.RegisterDispatcher(this);
            
            this.license = license;

            licenseGeneralSettingsView = new LicenseGeneralSettingsView(license, licenseEditMethod);
            stack.AddTitled(licenseGeneralSettingsView, GENERAL, UIResources.gbGeneral);

            // Module licenses get no users page, so licenseAssignUserSettingsView stays null; OnOk
            // repeats the IsModule check before touching it.
            if (!license.IsModule)
            {
                licenseAssignUserSettingsView = new LicenseAssignUserSettingsView(license, manager, licenseEditMethod);

                // With an Unknown edit method the users page is created but held back, and the
                // Product check below is skipped; DispatchSignal adds the page when
                // "IsNewValidatedLicenseModule" arrives as false.
                if (licenseEditMethod == LicenseEditMethod.Unknown)
                {
                    return;
                }

                stack.AddTitled(licenseAssignUserSettingsView, ASSIGNED_TO, UIResources.gbAssignedTo);

            }

            // Product editing opens directly on the users page with no transition animation.
            if (licenseEditMethod == LicenseEditMethod.Product) 
            {
                stack.SetVisibleChildFull(ASSIGNED_TO, StackTransitionType.None);
            }
        }

        #endregion

        #region Properties

        public bool IsReady { get; set; }

        /// <summary>
        /// Read straight from the users page; for module licenses that field is null.
        /// </summary>
        public LicenseAssignmentEntity[] ModifiedUsers => licenseAssignUserSettingsView.ModifiedUsers;

        #endregion

        #region Methods

        public override void Destroy()
        {
            base.Destroy();
            OptionChangeManager.UnregisterDispatcher(this);
        }

        /// <summary>
        /// Handles the one option this window reacts to itself, then forwards every option to the
        /// stack's pages.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
		    if (optionName == "IsNewValidatedLicenseModule")
            {
                // A false value means the new license is not a module, so the held-back users page
                // is shown.
                if (option is bool isValidatedModule && !isValidatedModule)
                {
                    if (licenseAssignUserSettingsView != null)
                    {
                        stack.AddTitled(licenseAssignUserSettingsView, ASSIGNED_TO, UIResources.gbAssignedTo);
                    }
                }
            }
            
			// The loop runs after the possible AddTitled above, so a page just added also receives
			// this option. The page that raised the change is skipped so it does not get its own
			// change back.
			foreach (var child in stack.Children)
            {
                if (child == sender)
                {
                    continue;    
                }

                if (child is IOptionChangeAware optionChangeAware)
                {
                    optionChangeAware.OptionChanged(optionName, option);
                }
			}
		}

        #endregion

        #region Events

        /// <summary>
        /// The general page validates first, and the users page validates against the entered
        /// serial and new-license flag. The license object is only changed after both pass, so a
        /// failed validation leaves it untouched and keeps the dialog open.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (!licenseGeneralSettingsView.ValidateData())
            {
                return;
            }
            
            if (!license.IsModule && !licenseAssignUserSettingsView.ValidateData(licenseGeneralSettingsView.Serial, licenseGeneralSettingsView.IsNew))
            {
                return;
            }

            license.Serial = licenseGeneralSettingsView.Serial;
            license.IsAutoAssigned = licenseGeneralSettingsView.IsAutoAssigned;

            Respond(ResponseType.Ok);
            Hide();
        }
        #endregion
    }
}
