/*
 * Modal dialog that edits the View, Add, Edit and Delete rights each user has in one security
 * group. The constructor loads the group's assignments from ISecurityManager, sorted by name, and
 * mirrors each one into a ListStore row that also holds the assignment object itself. Every
 * change, from the toolbar-style handlers or from a toggled cell, goes through
 * ModifyAssignmentRight. That method flips both the store cell and the matching property, so the
 * grid and the objects stay in step. The handlers keep the rule that Add, Edit or Delete implies
 * View. OK sends the whole assignment list to the manager.
 */
using System;
using System.Linq;
using Gtk;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Client.Helpers;

namespace Client.Windows.Management
{
    public class SecurityGroupInfoAssignWindow : BaseModalDialog
    {
        #region Constants

        /// <summary>
        /// Store column indices; they must match the order of AppendValues in AddToList, where
        /// columns 3 to 6 are the four rights and column 7 is the assignment object.
        /// </summary>
        private const int MODEL_VIEW_COLUMN_ID = 3;
        private const int MODEL_ADD_COLUMN_ID = 4;
        private const int MODEL_EDIT_COLUMN_ID = 5;
        private const int MODEL_DELETE_COLUMN_ID = 6;
        private const int MODEL_ITEM_COLUMN_ID = 7;

        #endregion

        #region Fields

        [Builder.Object] private readonly Gtk.Entry txtName;
        [Builder.Object] private readonly Gtk.TreeView tvUsersList;

        [Builder.Object] private readonly Gtk.ListStore storeUsers;

        private readonly GroupInfoEntity groupInfo;

        private ISecurityManager manager;

        /// <summary>
        /// Holds the same objects as column 7 of storeUsers; this is the list OnOk saves.
        /// </summary>
        private readonly SortableBindingList<SecurityGroupAssignment> assignmentsList = new SortableBindingList<SecurityGroupAssignment>();

        #endregion

        #region Constructors

        public SecurityGroupInfoAssignWindow(ISecurityManager manager, GroupInfoEntity groupInfo) : this(manager, groupInfo, BuilderHelper.CreateBuilder())
        {
        }

        private SecurityGroupInfoAssignWindow(ISecurityManager manager, GroupInfoEntity groupInfo, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.manager = manager;
            this.groupInfo = groupInfo;

            txtName.Text = this.groupInfo.Name;

            // FillLists fills assignmentsList, and LoadList then gets an array snapshot of it.
            // LoadList clears assignmentsList before re-adding, so passing the live list would
            // leave nothing to add.
            FillLists(assignmentsList);
            LoadList(assignmentsList.ToArray());
            SelectFirstGroupInfo();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the object to both the list and the store. Administrators get a success icon in
        /// column 2, and column 8 holds the negated IsAdministrator flag.
        /// </summary>
        private void AddToList(SecurityGroupAssignment item)
        {
            assignmentsList.Add(item);
            storeUsers.AppendValues(
                item.Image.ToPixbuf(), 
                item.Name, 
                item.IsAdministrator ? ImageResources.StatusSuccessSmall.ToPixbuf() : null,
                item.View, 
                item.Add,
                item.Edit, 
                item.Delete, 
                item, 
                !item.IsAdministrator);
        }

        /// <summary>
        /// Rebuilds both the store and the list from the given array; a null array leaves both
        /// empty.
        /// </summary>
        private void LoadList(SecurityGroupAssignment[] groupAssignmentListItems)
        {
            if (assignmentsList == null)
            {
                return;
            }
            
            storeUsers.Clear();
            assignmentsList.Clear();

            groupAssignmentListItems?.ForEach(AddToList);
        }

        private void FillLists(SortableBindingList<SecurityGroupAssignment> source)
        {
            // Sorting by Name here is what puts the rows in name order.
            foreach (var item in manager.GetSecurityGroupAssignments(groupInfo.ID).OrderBy(e=> e.Name).ToArray())
            {
               source.Add(item);
            }
        }

        /// <summary>
        /// Does nothing when the store has no rows.
        /// </summary>
        private void SelectFirstGroupInfo()
        {
            if (storeUsers.GetIterFirst(out var iter))
            {
                tvUsersList.Selection.SelectIter(iter);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// ModifyAssignmentRight only toggles, so each right is checked first to turn the toggle
        /// into a set; the result is all four rights on. Administrators are left unchanged inside
        /// ModifyAssignmentRight.
        /// </summary>
        private void OnAddRights(object sender, EventArgs args)
        {
            var assignment = GetSelectedAssignment();

            if (assignment == null)
            {
                return;
            }

            if (!assignment.View)
            {
                ModifyAssignmentRight(MODEL_VIEW_COLUMN_ID, assignment);
            }

            if (!assignment.Add)
            {
                ModifyAssignmentRight(MODEL_ADD_COLUMN_ID, assignment);
            }

            if (!assignment.Edit)
            {
                ModifyAssignmentRight(MODEL_EDIT_COLUMN_ID, assignment);
            }

            if (!assignment.Delete)
            {
                ModifyAssignmentRight(MODEL_DELETE_COLUMN_ID, assignment);
            }
        }

        /// <summary>
        /// Mirror of OnAddRights: only rights that are on are toggled, so all four end up off.
        /// </summary>
        private void OnRemoveRights(object sender, EventArgs args)
        {
            var assignment = GetSelectedAssignment();

            if (assignment == null)
            {
                return;
            }

            if (assignment.View)
            {
                ModifyAssignmentRight(MODEL_VIEW_COLUMN_ID, assignment);
            }

            if (assignment.Add)
            {
                ModifyAssignmentRight(MODEL_ADD_COLUMN_ID, assignment);
            }

            if (assignment.Edit)
            {
                ModifyAssignmentRight(MODEL_EDIT_COLUMN_ID, assignment);
            }

            if (assignment.Delete)
            {
                ModifyAssignmentRight(MODEL_DELETE_COLUMN_ID, assignment);
            }
        }

        /// <summary>
        /// Ends with View on and Add, Edit and Delete off, whatever the starting state was.
        /// </summary>
        private void OnViewOnly(object sender, EventArgs args)
        {
            var assignment = GetSelectedAssignment();

            if (assignment == null)
            {
                return;
            }

            if (!assignment.View)
            {
                ModifyAssignmentRight(MODEL_VIEW_COLUMN_ID, assignment);
            }

            if (assignment.Add)
            {
                ModifyAssignmentRight(MODEL_ADD_COLUMN_ID, assignment);
            }

            if (assignment.Edit)
            {
                ModifyAssignmentRight(MODEL_EDIT_COLUMN_ID, assignment);
            }

            if (assignment.Delete)
            {
                ModifyAssignmentRight(MODEL_DELETE_COLUMN_ID, assignment);
            }
        }

        /// <summary>
        /// View is flipped first, then the other rights are cleared if View ended up off. Example:
        /// View and Add on, user unticks View, View becomes false while Add is still true, so Add
        /// is flipped off too.
        /// </summary>
        private void OnToggleView(object sender, Gtk.ToggledArgs args)
        {
            var assignment = GetAssignmentFromTreeView(args.Path);
            ModifyAssignmentRight(MODEL_VIEW_COLUMN_ID, assignment);

            if (!assignment.View && assignment.Add)
            {
                ModifyAssignmentRight(MODEL_ADD_COLUMN_ID, assignment);
            }

            if (!assignment.View && assignment.Edit)
            {
                ModifyAssignmentRight(MODEL_EDIT_COLUMN_ID, assignment);
            }

            if (!assignment.View && assignment.Delete)
            {
                ModifyAssignmentRight(MODEL_DELETE_COLUMN_ID, assignment);
            }
        }

        /// <summary>
        /// Turning Add on while View is off also turns View on; turning Add off leaves View as it
        /// is. OnToggleEdit and OnToggleDelete follow the same rule.
        /// </summary>
        private void OnToggleAdd(object sender, Gtk.ToggledArgs args)
        {
            var assignment = GetAssignmentFromTreeView(args.Path);
            ModifyAssignmentRight(MODEL_ADD_COLUMN_ID, assignment);

            if (assignment.Add && !assignment.View)
            {
                ModifyAssignmentRight(MODEL_VIEW_COLUMN_ID, assignment);
            }
        }

        private void  OnToggleEdit(object sender, Gtk.ToggledArgs args)
        {
            var assignment = GetAssignmentFromTreeView(args.Path);
            ModifyAssignmentRight(MODEL_EDIT_COLUMN_ID, assignment);

            if (assignment.Edit && !assignment.View)
            {
                ModifyAssignmentRight(MODEL_VIEW_COLUMN_ID, assignment);
            }
        }
        
        private void OnToggleDelete(object sender, Gtk.ToggledArgs args)
        {
            var assignment = GetAssignmentFromTreeView(args.Path);
            ModifyAssignmentRight(MODEL_DELETE_COLUMN_ID, assignment);

            if (assignment.Delete && !assignment.View)
            {
                ModifyAssignmentRight(MODEL_VIEW_COLUMN_ID, assignment);
            }
        }

        /// <summary>
        /// All right changes funnel through here. Administrator rows are returned from untouched,
        /// so their rights never change in this dialog. The row is found by scanning the store and
        /// comparing column 7 with == against the given object.
        /// </summary>
        private void ModifyAssignmentRight(int modelRightColumnId, SecurityGroupAssignment assignment)
        {
            if (assignment.IsAdministrator)
            {
                return;
            }

            if (storeUsers.GetIterFirst(out var iter))
            {
                do
                {
                    if ((SecurityGroupAssignment) storeUsers.GetValue(iter, MODEL_ITEM_COLUMN_ID) == assignment)
                    {
                        // The store cell is negated here and the property is negated below, so the
                        // two stay equal because AddToList copied the property values into the
                        // cells.
                        storeUsers.SetValue(iter, modelRightColumnId, !(bool) storeUsers.GetValue(iter, modelRightColumnId));
                        break;
                    }
                } while (storeUsers.IterNext(ref iter));
            }

            // Any column id other than the four rights leaves the object's properties unchanged.
            switch (modelRightColumnId)
            {
                case MODEL_VIEW_COLUMN_ID:
                    assignment.View = !assignment.View;
                    break;
                case MODEL_ADD_COLUMN_ID:
                    assignment.Add = !assignment.Add;
                    break;
                case MODEL_EDIT_COLUMN_ID:
                    assignment.Edit = !assignment.Edit;
                    break;
                case MODEL_DELETE_COLUMN_ID:
                    assignment.Delete = !assignment.Delete;
                    break;
            }
        }

        /// <summary>
        /// Linear scan comparing each row's path string with the toggled path; for a flat ListStore
        /// the third row's path is "2". Returns null when no row matches.
        /// </summary>
        private SecurityGroupAssignment GetAssignmentFromTreeView(string path)
        {
            if (storeUsers.GetIterFirst(out var iter))
            {
                do
                {
                    if (storeUsers.GetPath(iter).ToString() == path)
                    {
                        return (SecurityGroupAssignment) storeUsers.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                    }
                } while (storeUsers.IterNext(ref iter));
            }

            return null;
        }

        /// <summary>
        /// Returns the object stored in the selected row, or null when nothing is selected.
        /// </summary>
        private SecurityGroupAssignment GetSelectedAssignment()
        {
            if (tvUsersList.Selection.GetSelected(out var model, out var iter))
            {
                return (SecurityGroupAssignment)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
            }

            return null;
        }

        /// <summary>
        /// Sends every assignment in the list, changed or not, in a single update call.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            manager.UpdateSecurityGroupUsers(groupInfo.ID, assignmentsList);
            Respond(Gtk.ResponseType.Ok);
        }

        #endregion
    }
}
