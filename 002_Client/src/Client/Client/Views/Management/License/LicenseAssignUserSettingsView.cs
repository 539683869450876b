/*
 * Shows the users who can hold one license as a check-box list and keeps each user's assignment
 * flag in step with the "assigned" and "available" labels. Rows are loaded once from the security
 * manager, sorted by name. Each row stores the LicenseAssignmentEntity itself and also a copy of
 * its IsMember flag for display. The assign-all, assign-missing, clear-all and single-toggle
 * handlers change the entity and the display column together, then recount. The membership each
 * user had at load time is kept by user id, so ModifiedUsers can return only the entities whose
 * flag has since changed.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using Builder = Gtk.Builder;
using UI = Gtk.Builder.ObjectAttribute;
using Widget = Gtk.Widget;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Management.License
{
    public class LicenseAssignUserSettingsView : Grid, IOptionChangeAware
    {
        #region Components

        /// <summary>
        /// This store column holds the check-box value shown to the user; every handler that
        /// changes an entity's IsMember writes the new value here too.
        /// </summary>
        private const int MODEL_ASSIGNED_COLUMN_ID = 4;

        /// <summary>
        /// This store column holds the LicenseAssignmentEntity; all counting and change detection
        /// read IsMember from this entity, not from the check-box column.
        /// </summary>
        private const int MODEL_ITEM_COLUMN_ID = 5;

        [UI] private readonly Label lblAvailable;
        [UI] private readonly Label lblAssigned;

        [UI] private readonly Button butAssignAll;
        [UI] private readonly Button butAssignMissing;
        [UI] private readonly Button butClearAll;

        [UI] private readonly TreeView tvUsersList = null;
        [UI] private readonly ListStore storeUsers = null;

        #endregion

        private readonly DataSourceLicense license;

        public LicenseAssignUserSettingsView(DataSourceLicense license, ISecurityManager manager,
            LicenseEditMethod licenseEditMethod = LicenseEditMethod.ModifyLicenseOnServer) : this(license, manager,
            BuilderHelper.CreateBuilder(), licenseEditMethod)
        {
        }

        /// <summary>
        /// Holds each user's IsMember as loaded, which is the baseline for ModifiedUsers; a
        /// duplicate UserId from the manager would make Dictionary.Add throw during construction.
        /// </summary>
        private readonly Dictionary<Guid, bool> cleanUsersIsMemberValues = new Dictionary<Guid, bool>();

        private LicenseAssignUserSettingsView(DataSourceLicense license, ISecurityManager manager, Builder builder,
            LicenseEditMethod licenseEditMethod = LicenseEditMethod.ModifyLicenseOnServer) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect fills the [UI] fields and binds the handlers, so it must run before
            // storeUsers is used below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.license = license;

            foreach (var item in from user in manager.GetLicenseUsers(this.license.Serial) orderby user.Name select user)
            {
                cleanUsersIsMemberValues.Add(item.UserId, item.IsMember);
                // Column order: name, description, administrator icon (null for
                // non-administrators), has an active license for the same product, assigned flag,
                // entity.
                storeUsers.AppendValues(item.Name, item.Description,
                    item.IsAdministrator ? ImageResources.StatusSuccessSmall.ToPixbuf() : null,
                    item.HasActiveLicenseForSameProduct, item.IsMember, item);
            }

            UpdateCounts();
        }

        /// <summary>
        /// Compares every row's current IsMember with its loaded value and returns only the rows
        /// that differ; a user who is unchecked and then checked again is not returned.
        /// </summary>
        public LicenseAssignmentEntity[] ModifiedUsers
        {
            get
            {
                List<LicenseAssignmentEntity> result = new List<LicenseAssignmentEntity>();

                this.storeUsers.Foreach((model, path, iter) =>
                {
                    LicenseAssignmentEntity item = (LicenseAssignmentEntity)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                    if (cleanUsersIsMemberValues.TryGetValue(item.UserId,
                        out bool isMemberFromDB) && item.IsMember != isMemberFromDB)
                    {
                        result.Add(item);
                    }

                    // Returning false lets TreeModel.Foreach go on to the next row; true would
                    // stop the walk.
                    return false;
                });

                return result.ToArray();
            }
        }

        private int RemainingAssignCount
        {
            get
            {
                int memberCount = 0;

                this.storeUsers.Foreach((tree_model, path, iter) =>
                {
                    if (((LicenseAssignmentEntity)tree_model.GetValue(iter, MODEL_ITEM_COLUMN_ID)).IsMember)
                    {
                        memberCount++;
                    }

                    return false;
                });

                // Example: Count 5 with 3 members gives 2; the result is negative when more users
                // are assigned than the count allows.
                return this.license.Count - memberCount;
            }
        }

        /// <summary>
        /// Only reacts when the option is set to the boolean false, by recounting; any other option
        /// name or value is ignored.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                case "IsNewValidatedLicenseModule":
                    if (option is bool isActive && !isActive)
                    {
                        this.UpdateCounts();
                    }

                    break;
            }
        }

        public bool ValidateData(string serial, bool isNew)
        {
            // ValidateLicense runs first, so its serial stamping still happens on a development
            // computer even though the result is then forced to true.
            return ValidateLicense(new DataSourceLicense(serial), isNew) || SystemService.IsDevelopmentComputer;
        }

        /// <summary>
        /// Only Prompt shows a message; any other action leaves the error unreported here.
        /// </summary>
        private void ProcessErrorMessage(ValidationLicenseAction action, string error)
        {
            switch (action)
            {
                case ValidationLicenseAction.Prompt:
                    UIManager.ShowValidationMessage(error);
                    break;
            }
        }

        private enum ValidationLicenseAction
        {
            Prompt,
            Label
        }

        /// <summary>
        /// Counts assigned users from the entities. For an unlimited license the available label
        /// shows the license description; otherwise it shows Count minus assigned, e.g. Count 10
        /// with 4 assigned gives "4" and "6".
        /// </summary>
        private void UpdateCounts()
        {
            int count = 0;
            this.storeUsers.Foreach((tree_model, path, iter) =>
            {
                if (((LicenseAssignmentEntity)tree_model.GetValue(iter, MODEL_ITEM_COLUMN_ID)).IsMember)
                {
                    count++;
                }

                return false;
            });
            lblAssigned.Text = $"{UIResources.gbAssigned}: {count}";
            lblAvailable.Text = UIResources.lblAvailable + ": " +
                                (this.license.IsInfinit ? this.license.LicenseDescription : $"{this.license.Count - count}");
        }

        /// <summary>
        /// For a new license, gives the serial to every entity that has none. It then fails if
        /// another license in the data-source settings already uses the same serial.
        /// </summary>
        private bool ValidateLicense(DataSourceLicense dataSourceLicense, bool isNew,
            ValidationLicenseAction action = ValidationLicenseAction.Prompt)
        {
            if (isNew)
            {
                storeUsers.Foreach((model, path, iter) =>
                {
                    LicenseAssignmentEntity item = (LicenseAssignmentEntity)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                    if (string.IsNullOrEmpty(item.Serial))
                    {
                        item.Serial = dataSourceLicense.Serial;
                    }

                    return false;
                });
            }

            // Excluding this.license.ID keeps the license being edited from counting as its own
            // duplicate.
            if (ConnectionManager.DataSourceSettings.Licenses
                .Any(l => l.Serial == dataSourceLicense.Serial && l.ID != this.license.ID))
            {
                this.ProcessErrorMessage(action, MsgResources.LicenseAlreadyExists);
                return false;
            }

            return true;
        }

        #region Events

        /// <summary>
        /// An unlimited license assigns every row. Otherwise, only non-members are considered, in
        /// row order, until the free slots computed before the walk are used up.
        /// </summary>
        private void OnAssignAll(object sender, EventArgs args)
        {
            int remainingAssignCount = this.RemainingAssignCount;

            if (this.license.IsInfinit)
            {
                this.storeUsers.Foreach((tree_model, path, iter) =>
                {
                    LicenseAssignmentEntity item = (LicenseAssignmentEntity)tree_model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                    item.IsMember = true;
                    tree_model.SetValue(iter, MODEL_ASSIGNED_COLUMN_ID, item.IsMember);

                    return false;
                });
            }
            else
            {
                this.storeUsers.Foreach((tree_model, path, iter) =>
                {
                    LicenseAssignmentEntity item = (LicenseAssignmentEntity)tree_model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                    if (!item.IsMember)
                    {
                        // Post-decrement: with 2 free slots, the first two non-members become
                        // members and later ones stay false, because the counter is already at 0
                        // or below.
                        item.IsMember = remainingAssignCount-- > 0;
                        tree_model.SetValue(iter, MODEL_ASSIGNED_COLUMN_ID, item.IsMember);
                    }

                    return false;
                });
            }

            this.UpdateCounts();
        }

        /// <summary>
        /// Works like assign-all but skips users who already have an active license for the same
        /// product, whether or not the license is unlimited.
        /// </summary>
        private void OnAssignMissing(object sender, EventArgs args)
        {
            int remainingAssignCount = this.RemainingAssignCount;
            if (this.license.IsInfinit)
            {
                this.storeUsers.Foreach((tree_model, path, iter) =>
                {
                    LicenseAssignmentEntity item = (LicenseAssignmentEntity)tree_model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                    if (!item.IsMember && !item.HasActiveLicenseForSameProduct)
                    {
                        item.IsMember = true;
                        tree_model.SetValue(iter, MODEL_ASSIGNED_COLUMN_ID, item.IsMember);
                    }

                    return false;
                });
            }
            else
            {
                this.storeUsers.Foreach((tree_model, path, iter) =>
                {
                    LicenseAssignmentEntity item = (LicenseAssignmentEntity)tree_model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                    if (!item.IsMember && !item.HasActiveLicenseForSameProduct)
                    {
                        item.IsMember = remainingAssignCount-- > 0;
                        tree_model.SetValue(iter, MODEL_ASSIGNED_COLUMN_ID, item.IsMember);
                    }

                    return false;
                });
            }

            this.UpdateCounts();
        }

        /// <summary>
        /// Unassigning needs no limit check, so every row is set to false.
        /// </summary>
        private void OnClearAll(object sender, EventArgs args)
        {
            this.storeUsers.Foreach((tree_model, path, iter) =>
            {
                LicenseAssignmentEntity item = (LicenseAssignmentEntity)tree_model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                item.IsMember = false;
                tree_model.SetValue(iter, MODEL_ASSIGNED_COLUMN_ID, item.IsMember);

                return false;
            });

            this.UpdateCounts();
        }

        private void OnToggleAssign(object sender, ToggledArgs args)
        {
            // args.Path is the string path of the toggled row; if it no longer resolves, nothing
            // changes.
            if (!this.storeUsers.GetIterFromString(out TreeIter iter, args.Path))
            {
                return;
            }

            if (!(this.storeUsers.GetValue(iter, MODEL_ITEM_COLUMN_ID) is LicenseAssignmentEntity item))
            {
                return;
            }

            int memberCount = 0;

            this.storeUsers.Foreach((tree_model, path, iter2) =>
            {
                if (((LicenseAssignmentEntity)tree_model.GetValue(iter2, MODEL_ITEM_COLUMN_ID)).IsMember)
                {
                    memberCount++;
                }

                return false;
            });

            // Only assigning is limited, and here the limit is MaximumUsers. Example: MaximumUsers
            // 3 with 3 members blocks checking a fourth user, but unchecking is always allowed.
            if (!item.IsMember && !this.license.IsInfinit && this.license.MaximumUsers <= memberCount)
            {
                return;
            }

            item.IsMember = !item.IsMember;
            this.storeUsers.SetValue(iter, MODEL_ASSIGNED_COLUMN_ID, item.IsMember);
            this.UpdateCounts();
        }

        #endregion
    }
}
