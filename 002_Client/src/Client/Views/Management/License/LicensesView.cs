using System;
using System.Linq;
using Client.Helpers;
using Client.Windows.Management;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Management.License
{
    /// <summary>
    /// The licences kept in the data source: listed, added, edited (serial and assigned users) and deleted.
    /// </summary>
    public class LicensesView : Gtk.Box
    {
        #region Fields
        private const int MODEL_COLUMN_VALUE = 3;

        [Builder.Object] private readonly TreeView tvLicenses = null;
        [Builder.Object] private readonly ListStore storeLicenses = null;

        private readonly ISecurityManager manager;
        #endregion

        #region Constructors
        public LicensesView(ISecurityManager manager) : this(manager, BuilderHelper.CreateBuilder())
        {
        }

        private LicensesView(ISecurityManager manager, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.manager = manager;

            this.LoadLicenses();
        }
        #endregion

        #region Properties
        private DataSourceLicense SelectedLicense => this.tvLicenses.Selection.GetSelected(out ITreeModel model, out TreeIter iter) ? model.GetValue(iter, MODEL_COLUMN_VALUE) as DataSourceLicense : null;
        #endregion

        #region Methods
        private void LoadLicenses()
        {
            this.storeLicenses.Clear();
            foreach (var license in ConnectionManager.DataSourceSettings.Licenses.OrderBy(l => l.Serial))
            {
                this.storeLicenses.AppendValues(license.Serial, license.LicenseDescription ?? string.Empty, license.IsInfinit ? string.Empty : license.Count.ToString(), license);
            }
        }

        private void EditLicense(DataSourceLicense license, bool isNew)
        {
            var window = new LicenseWindow(this.manager, license, LicenseEditMethod.ModifyLicenseOnServer);
            try
            {
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                var settings = ConnectionManager.DataSourceSettings;
                if (isNew)
                {
                    settings.Licenses.Add(license);
                }

                DataSourceManager.SaveDataSourceSettings(ConnectionManager.DataSource, settings);

                if (!license.IsModule)
                {
                    this.SaveAssignments(license, window.ModifiedUsers);
                }
            }
            finally
            {
                window.Destroy();
            }

            this.LoadLicenses();
        }

        private void SaveAssignments(DataSourceLicense license, LicenseAssignmentEntity[] assignments)
        {
            var users = this.manager.GetAllUsers(false);
            foreach (var assignment in assignments ?? new LicenseAssignmentEntity[0])
            {
                var user = users.FirstOrDefault(u => u.UserSecurity.ID == assignment.UserId);
                if (user == null)
                {
                    continue;
                }

                var serials = (user.UserSecurity.Serials ?? new UserSerial[0]).Where(s => s.Serial != license.Serial).ToList();
                if (assignment.IsMember)
                {
                    serials.Add(new UserSerial(license.Serial));
                }

                user.UserSecurity.SaveSerials(serials.ToArray());
                if (this.manager.SaveUser(user, true, null, new SaveUserInfoAdvancedCustomData(false, false), this.manager.GetUserGroupInfos(user.UserSecurity.ID, true), SaveUserElement.All) == SaveDataRowResult.Error)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToSaveUser);
                }
            }
        }
        #endregion

        #region UI Events
        private void OnAddLicense(object sender, EventArgs args)
        {
            this.EditLicense(new DataSourceLicense(), true);
        }

        private void OnEditLicense(object sender, EventArgs args)
        {
            var license = this.SelectedLicense;
            if (license != null)
            {
                this.EditLicense(license, false);
            }
        }

        private void OnDeleteLicense(object sender, EventArgs args)
        {
            var license = this.SelectedLicense;
            if (license == null || UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteTheLicenseX, license.Serial)) != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            var settings = ConnectionManager.DataSourceSettings;
            settings.Licenses.Remove(license);
            DataSourceManager.SaveDataSourceSettings(ConnectionManager.DataSource, settings);

            this.LoadLicenses();
        }
        #endregion
    }
}
