/*
 * Edits the list of alarm entries stored on a data-entry connection. The constructor loads each
 * stored DataEntryAlarmValue into the tvCodes list store. The add, edit and view buttons open one
 * shared popover whose fields SetPopOverControls fills, and OnAddToList writes the popover back
 * into a row. The editingEntry flag carries the choice between appending and updating from the
 * moment the popover opens until it is confirmed. Nothing reaches the connection until Save
 * rebuilds its Alarms array from the rows.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;
using Client.Views.Controls;
using Console = Daldevel.Log.Log;

namespace Client.Views.Connections.DataEntrySettings
{
    [Daldevel.RemoteDesktopManager.Business.EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.DataEntryAlarmConnectionTypeDescriptor))]
    public class AlarmDataEntrySettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Columns of the list store: 0 to 2 hold what the tree view shows, while 3 keeps the
        /// DataEntryAlarmValue itself, which holds the real alarm code and the note.
        /// </summary>
        private const int MODEL_EMPLOYEE_COLUMN_ID = 0;
        private const int MODEL_ALARM_CODE_COLUMN_ID = 1;
        private const int MODEL_EMPLOYEE_CODE_COLUMN_ID = 2;
        private const int MODEL_ITEM_COLUMN_ID = 3;
        /// <summary>
        /// Shown in the alarm code column instead of the code when an entry is protected; the real
        /// code stays only in the item kept in column 3.
        /// </summary>
        private const string HIDDEN_ALARM_CODE_STRING = "••••••";

        [Gtk.Builder.Object]
        private readonly Gtk.Button butAdd = null;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butEdit = null;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butView = null;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butPopCreate = null;

        [Gtk.Builder.Object]
        private readonly Gtk.CheckButton chkPopIsHidden = null;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtPopEmployee = null;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtPopEmployeeCode = null;

        [Gtk.Builder.Object]
        private readonly Gtk.Popover popAddEdit = null;

        [Gtk.Builder.Object]
        private readonly Gtk.TreeView tvCodes = null;

        [Gtk.Builder.Object]
        private readonly Gtk.TextView txtPopNote = null;

        private readonly PasswordEntry txtPopAlarmCode = null;

        private readonly Daldevel.RemoteDesktopManager.Business.Connection dataEntryConnection = null;

        /// <summary>
        /// True while the popover was opened on an existing row, so that OnAddToList updates the
        /// selected row instead of appending a new one.
        /// </summary>
        private bool editingEntry;

        public AlarmDataEntrySettingsView(Daldevel.RemoteDesktopManager.Business.Connection dataEntryConnection) : this(dataEntryConnection, BuilderHelper.CreateBuilder()) { }

        private AlarmDataEntrySettingsView(Daldevel.RemoteDesktopManager.Business.Connection dataEntryConnection, Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect fills the builder-bound fields, so it must come before any use of them
            // below.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            BuilderHelper.Translate(popAddEdit);

            this.dataEntryConnection = dataEntryConnection;

            editingEntry = false;

            // Wraps the builder's raw alarm code widget, with chkPopIsHidden passed as its
            // companion toggle.
            txtPopAlarmCode = new PasswordEntry(builder.GetRawOwnedObject("txtPopAlarmCode"), chkPopIsHidden) { TouchConnection = this.dataEntryConnection };

            tvCodes.Columns[0].Title = UIResources.lblName;
            tvCodes.Columns[1].Title = UIResources.lblAlarmCode;
            tvCodes.Columns[2].Title = UIResources.lblEmployeeCode;

            // When the data source must resolve sensitive properties the user cannot change the
            // hidden box, and SetPopOverControls then ticks it, so entries confirmed from the
            // popover get IsProtected set to true.
            chkPopIsHidden.Sensitive = !DataSourceManager.GetCurrentDataSource().MustResolveSensitiveProperties;

            LoadList(dataEntryConnection);
        }

        public override bool Save()
        {
            List<DataEntryAlarmValue> alarms = new List<DataEntryAlarmValue>();
            // Foreach visits rows in list order and keeps going while the callback returns false,
            // so the saved array follows the order shown; an empty list saves an empty array.
            tvCodes.Model.Foreach((model, path, iter) =>
            {
                alarms.Add((DataEntryAlarmValue)model.GetValue(iter, MODEL_ITEM_COLUMN_ID));
                return false;
            });

            dataEntryConnection.DataEntry.Alarms = alarms.ToArray();

            return true;
        }

        public override void SetViewOnly()
        {
            base.SetViewOnly();

            txtPopEmployee.IsEditable = false;
            txtPopAlarmCode.IsEditable = false;
            txtPopEmployeeCode.IsEditable = false;
            txtPopNote.Editable = false;

            butPopCreate.Visible = false;

            // After the base call the list and the view button are made usable again, so a
            // read-only user can still select a row and open it in the popover.
            butView.Visible = true;
            butView.Sensitive = true;
            tvCodes.Sensitive = true;
        }
        
        private void LoadList(Connection connection)
        {
            // A null Alarms array leaves the list empty.
            if (connection.DataEntry.Alarms == null) return;
            
            foreach (var item in connection.DataEntry.Alarms)
            {
                ((Gtk.ListStore)tvCodes.Model).AppendValues(item.Employee, item.IsProtected ? HIDDEN_ALARM_CODE_STRING : item.AlarmCode, item.EmployeeCode, item);
            }
        }

        private void SetPopOverControls(Gtk.Widget sender)
        {
            var item = new DataEntryAlarmValue();

            editingEntry = false;

            butPopCreate.Label = UIResources.butCreate;

            // The sender is identified by widget name. Edit and view load the selected row, and
            // any other sender, such as the add button, starts from a blank item with the Create
            // label.
            if (sender.Name.Equals(butEdit.Name) || sender.Name.Equals(butView.Name))
            {
                // With nothing selected the method returns here, and the popover fields keep
                // whatever they last held.
                if (!tvCodes.Selection.GetSelected(out var model, out var iter)) return;

                editingEntry = true;
                item = (DataEntryAlarmValue)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                butPopCreate.Label = UIResources.butOk;
            }

            txtPopEmployee.Text = item.Employee ?? string.Empty;
            txtPopAlarmCode.Password = item.AlarmCode ?? string.Empty;
            txtPopEmployeeCode.Text = item.EmployeeCode ?? string.Empty;
            // Forced on when the data source must resolve sensitive properties; otherwise it
            // follows the entry's own flag.
            chkPopIsHidden.Active = DataSourceManager.GetCurrentDataSource().MustResolveSensitiveProperties || item.IsProtected;
            txtPopNote.Buffer.Text = item.Note ?? string.Empty;
        }

        private void OnAddToList(object sender, EventArgs args)
        {
            // Employee name and alarm code are required, while the employee code and the note may
            // be empty.
            if (string.IsNullOrEmpty(txtPopEmployee.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheEmployeeNameIsRequiredInAlarmDataEntry);
                return;
            }

            if (string.IsNullOrEmpty(txtPopAlarmCode.Password))
            {
                UIManager.ShowErrorMessage(MsgResources.TheAlarmCodeIsRequiredInAlarmDataEntry);
                return;
            }

            var item = new DataEntryAlarmValue();
            var iter = Gtk.TreeIter.Zero;
            // When editing, item is the same object stored in column 3 of the selected row, so the
            // assignments below change it in place and Save picks them up.
            if (editingEntry && tvCodes.Selection.GetSelected(out var model, out iter))
            {
                editingEntry = true;
                item = (DataEntryAlarmValue)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
            }

            item.Employee = txtPopEmployee.Text;
            item.AlarmCode = txtPopAlarmCode.Password;
            item.IsProtected = chkPopIsHidden.Active;
            item.EmployeeCode = txtPopEmployeeCode.Text;
            item.Note = txtPopNote.Buffer.Text;

            // An edit only refreshes the three displayed columns, because column 3 already refers
            // to the changed item; for example, making a row protected turns its code column into
            // the mask.
            if (editingEntry)
            {
                tvCodes.Model.SetValue(iter, MODEL_EMPLOYEE_COLUMN_ID, item.Employee);
                tvCodes.Model.SetValue(iter, MODEL_ALARM_CODE_COLUMN_ID, item.IsProtected ? HIDDEN_ALARM_CODE_STRING : item.AlarmCode);
                tvCodes.Model.SetValue(iter, MODEL_EMPLOYEE_CODE_COLUMN_ID, item.EmployeeCode);
            }
            else
            {
                ((Gtk.ListStore)tvCodes.Model).AppendValues(item.Employee, item.IsProtected ? HIDDEN_ALARM_CODE_STRING : item.AlarmCode, item.EmployeeCode, item);
            }
            
            // Reset so that the next opening of the popover decides again between add and edit.
            editingEntry = false;
            popAddEdit.Hide();
        }

        private void OnAddOrEdit(object sender, EventArgs args)
        {
            // The popover is anchored to whichever button was clicked.
            popAddEdit.RelativeTo = sender as Gtk.Widget;
            SetPopOverControls(sender as Gtk.Widget);
            popAddEdit.Show();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            popAddEdit.Hide();
        }

        private void OnRemove(object sender, EventArgs args)
        {
            // Removes the selected row from the store and does nothing when no row is selected;
            // the connection keeps the entry until Save runs.
            if (tvCodes.Selection.GetSelected(out var model, out var iter))
            {
                ((Gtk.ListStore)model).Remove(ref iter);
            }
        }
    }
}
