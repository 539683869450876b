/*
 * Lists security groups in a sortable, searchable tree view and lets the user add, edit, delete
 * them and assign users to them through modal windows, with each change saved and logged through
 * the injected security manager. Rows live in storeSecurityGroups, are shown through filteredModel
 * (hidden by the visible column) and then through a TreeModelSort ordered by name, while
 * groupInfosList mirrors the loaded entities. After every change the view reloads everything from
 * the manager via RefreshSecurityGroups, reselects the previous group by name and reapplies the
 * search filter, because reloaded rows all start out visible.
 */
using Client.Helpers;
using Client.Windows.Management;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

#pragma warning disable 109

namespace Client.Views.Management
{
	/// <summary>
	/// Builder.Autoconnect fills the [Builder.Object] fields and wires the On* handlers, so the
	/// constructor has to call it before touching any widget.
	/// </summary>
	public class SecurityGroupsView : Gtk.Box
	{
		#region Constants
		/// <summary>
		/// Store columns follow AddToList's AppendValues order: 0 icon, 1 name, 2 description, 3
		/// entity, 4 visible flag.
		/// </summary>
		private const int MODEL_NAME_COLUMN_ID = 1;
		private const int MODEL_ITEM_COLUMN_ID = 3;
		private const int MODEL_VISIBLE_COLUMN_ID = 4;
		#endregion // Constants

		#region Builder Objects
		[Builder.Object]
		private readonly Entry txtSearch;
		[Builder.Object]
		private readonly Gtk.Button butEditSecurityGroup;
		[Builder.Object]
		private readonly Gtk.Button butAssignUserAccess;
		[Builder.Object]
		private readonly Gtk.Button butDeleteSecurityGroup;
		[Builder.Object]
		private readonly Gtk.TreeView tvSecurityGroupList;
		[Builder.Object]
		private readonly TreeModelFilter filteredModel;
		[Builder.Object]
		private readonly ListStore storeSecurityGroups;
		[Builder.Object]
		private readonly CellRendererText cellDescription;
		#endregion // Builder Objects

		#region Private Fields
		private readonly SortableBindingList<GroupInfoEntity> groupInfosList = new SortableBindingList<GroupInfoEntity>();
		private readonly TreeModelSort sortedModel;
		private readonly ISecurityManager manager;
		#endregion // Private Fields 

		#region Constructors

		public SecurityGroupsView(ISecurityManager manager) : this(manager, BuilderHelper.CreateBuilder(@"/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Management/SecurityGroupsView.cs"))
		{
		}

		/// <summary>
		/// FillLists must run before LoadList, and LoadList gets a ToArray copy because it clears
		/// groupInfosList before re-adding from its argument; passing the list itself would empty
		/// it first.
		/// </summary>
		private SecurityGroupsView(ISecurityManager manager, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);
			this.Translate();

			this.manager = manager;

			this.cellDescription.Ellipsize = Pango.EllipsizeMode.End;

			this.FillLists(this.groupInfosList);

			if (this.tvSecurityGroupList.Model is TreeModelFilter filteredModel)
			{
				filteredModel.VisibleColumn = MODEL_VISIBLE_COLUMN_ID;
			}

			// The view shows the sort model, so iters taken from tvSecurityGroupList.Model are
			// sort-model iters, not store iters.
			this.sortedModel = new TreeModelSort(this.filteredModel);
			this.tvSecurityGroupList.Model = sortedModel;

            this.sortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

			this.LoadList(this.groupInfosList.ToArray());

			this.SelectFirstGroupInfo();
		}
		#endregion // Constructors

		#region Private Functions

		private bool IsGroupInfoSelected()
		{
			return this.tvSecurityGroupList.Selection.GetSelected(out _);
		}

		/// <summary>
		/// Appends with visible set to true, so a freshly loaded row shows until FilterGroupInfos
		/// runs again.
		/// </summary>
		private void AddToList(GroupInfoEntity item)
		{
			this.groupInfosList.Add(item);

			this.storeSecurityGroups.AppendValues(item.SmallImage.ToPixbuf(), item.Name, item.Description, item, true);
		}

		private void LoadList(GroupInfoEntity[] groupInfoListItems)
		{
			if (this.groupInfosList == null)
			{
				return;
			}

			this.storeSecurityGroups.Clear();
			this.groupInfosList.Clear();

			if (groupInfoListItems != null)
			{
				groupInfoListItems.ForEach(this.AddToList);
			}
		}

		/// <summary>
		/// Appends to the given list without clearing it; a null result from the manager adds
		/// nothing.
		/// </summary>
		private void FillLists(SortableBindingList<GroupInfoEntity> source)
		{
			var groupEntities = this.manager.GetAllGroupInfos() ?? new GroupInfoEntity[] {};

			foreach (var item in groupEntities)
			{
				source.Add(item);
			}
		}

		/// <summary>
		/// Matches the search text case-insensitively as a substring of either name or description;
		/// an empty box shows every row. For example, "adm" shows a group named "Admins". The
		/// callback returns false so Foreach visits every row, and if the filter hid the selected
		/// row, the first visible row is selected instead.
		/// </summary>
		private void FilterGroupInfos()
		{
			this.storeSecurityGroups.Foreach((model, path, iter) =>
			{
				if (string.IsNullOrEmpty(this.txtSearch.Text))
				{
					model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, true);
				}
				else
				{
					var item = (GroupInfoEntity)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
					var visible = item.Name.ToUpper().Contains(this.txtSearch.Text.ToUpper()) || item.Description.ToUpper().Contains(this.txtSearch.Text.ToUpper());
					model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, visible);
				}

				return false;
			});

			if (!this.IsGroupInfoSelected())
			{
				this.SelectFirstGroupInfo();
			}
		}

		/// <summary>
		/// Walks the top-level rows of the sorted model and selects and scrolls to the first one
		/// whose name matches, then reapplies the filter so the search text survives a reload. A
		/// null name skips the search but still refilters.
		/// </summary>
		private void SelectGroupInfo(string groupName)
		{
			if (groupName == null)
			{
				return;
			}

			if (this.tvSecurityGroupList.Model.GetIterFirst(out var iter))
			{
				do
				{
					if ((string)this.tvSecurityGroupList.Model.GetValue(iter, MODEL_NAME_COLUMN_ID) != groupName)
					{
						continue;
					}

					this.tvSecurityGroupList.Selection.SelectIter(iter);
					this.tvSecurityGroupList.ScrollToCell(this.tvSecurityGroupList.Model.GetPath(iter), null, true, 0, 0);

					break;

				} while (this.tvSecurityGroupList.Model.IterNext(ref iter));
			}

			this.FilterGroupInfos();
		}

		private void SelectFirstGroupInfo()
		{
			if (this.tvSecurityGroupList.Model.GetIterFirst(out var iter))
			{
				this.tvSecurityGroupList.Selection.SelectIter(iter);
			}
		}

		/// <summary>
		/// Returns false only for Failure, after showing an error; Created and Updated are logged,
		/// and any other result counts as success without logging.
		/// </summary>
		private bool ProcessSaveGroup(GroupInfoEntity groupInfo, SaveDataRowResult saveDataRowResult)
		{
			switch (saveDataRowResult)
			{
				case SaveDataRowResult.Failure:
					UIManager.ShowErrorMessage(MsgResources.UnableToSaveGroup);
					return false;

				case SaveDataRowResult.Created:
					this.manager.LogGroupAdded(groupInfo);
					break;

				case SaveDataRowResult.Updated:
					this.manager.LogGroupEdited(groupInfo);
					break;
			}

			return true;
		}

		/// <summary>
		/// The finally block reloads the list and destroys the window even when Run throws.
		/// </summary>
		private void AssignUserGroupInfo(GroupInfoEntity groupInfo)
		{
			if (groupInfo == null)
			{
				return;
			}

			var assignWin = new SecurityGroupInfoAssignWindow(this.manager, groupInfo);

			try
			{
				assignWin.Run();
			}
			finally
			{
				RefreshSecurityGroups(true);

				assignWin.Destroy();
			}
		}

		/// <summary>
		/// Saves only when the dialog closes with OK. A group not yet in groupInfosList, such as
		/// the fresh entity from OnAdd, is then selected and opened in the assign window, so a new
		/// group gets users straight away. The final refresh runs for every save result.
		/// </summary>
		private void EditOrAddGroupInfo(GroupInfoEntity groupInfo)
		{
			if (groupInfo == null)
			{
				return;
			}

			var win = new SecurityGroupInfoWindow(this.manager, groupInfo);

			if (win.Run() != (int)ResponseType.Ok)
			{
				win.Destroy();
				return;
			}

			win.Destroy();

			var result = this.manager.SaveGroupInfo(groupInfo);

			if (this.ProcessSaveGroup(groupInfo, result) && !this.groupInfosList.Contains(groupInfo))
			{
				this.groupInfosList.Add(groupInfo);

				this.RefreshSecurityGroups(true);

				this.SelectGroupInfo(groupInfo.Name);

				this.AssignUserGroupInfo(groupInfo);
			}

			this.RefreshSecurityGroups(true);
		}

		/// <summary>
		/// The delete is logged only when the manager reports success, but the entity is removed
		/// locally and the list reloaded either way.
		/// </summary>
		private void DeleteGroupInfo(GroupInfoEntity groupInfo)
		{
			if (groupInfo == null)
			{
				return;
			}

			var message = string.Format(MsgResources.DoYouReallyWantToDeleteTheGroupX, groupInfo.Name);

			if (UIManager.ShowYesNoQuestionMessage(message) != DialogResult.Yes)
			{
				return;
			}

			if (this.manager.DeleteGroupInfo(groupInfo.ID.ToGuid()))
			{
				this.manager.LogGroupDeleted(groupInfo);
			}

			this.groupInfosList.Remove(groupInfo);
			this.RefreshSecurityGroups(true);

			this.SelectFirstGroupInfo();
		}

		/// <summary>
		/// Does nothing unless the current user has the ManageGroups right. forceRefresh also
		/// clears the ConnectionManager cache first. The selected name is read before reloading
		/// because clearing the store drops the selection.
		/// </summary>
		private void RefreshSecurityGroups(bool forceRefresh, bool useCache = false)
		{
			if (!SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageGroups))
			{
				return;
			}

			if (forceRefresh)
			{
				ConnectionManager.ResetCache();
			}

			// Load last selected item 
			var groupName = this.GetSelectedGroupInfo()?.Name;

			// Complete refresh to bypass potential modification since last refresh (old data)
			if (forceRefresh || !useCache || this.groupInfosList == null)
			{
				this.groupInfosList?.Clear();
				this.FillLists(this.groupInfosList);
				this.LoadList(this.groupInfosList?.ToArray());
			}

			// Reselect the previously selected group
			this.SelectGroupInfo(groupName);
		}
		#endregion // Private Functions

		#region Event Handlers
		private void OnAdd(object sender, EventArgs args)
		{
			this.EditOrAddGroupInfo(new GroupInfoEntity());
		}

		private void OnEdit(object sender, EventArgs args)
		{
			this.EditOrAddGroupInfo(this.GetSelectedGroupInfo());
		}

		private void OnAssign(object sender, EventArgs args)
		{
			this.AssignUserGroupInfo(this.GetSelectedGroupInfo());
		}

		private void OnDelete(object sender, EventArgs args)
		{
			this.DeleteGroupInfo(this.GetSelectedGroupInfo());
		}

		private void OnRefresh(object sender, EventArgs args)
		{
			this.RefreshSecurityGroups(true);
			FilterGroupInfos();
		}

		private void OnRowActivated(object sender, RowActivatedArgs args)
		{
			this.EditOrAddGroupInfo(this.GetSelectedGroupInfo());
		}

		private void OnFilterTextChanged(object sender, EventArgs args)
		{
			this.FilterGroupInfos();
		}

		/// <summary>
		/// Edit, assign and delete need a selected row, so all three buttons follow the selection
		/// state.
		/// </summary>
		private void OnSelectionChanged(object sender, EventArgs args)
		{
			this.butEditSecurityGroup.Sensitive = this.butAssignUserAccess.Sensitive = this.butDeleteSecurityGroup.Sensitive = this.IsGroupInfoSelected();
		}
		#endregion // Event Handlers

		#region Private Functions 
		/// <summary>
		/// Reads the entity column from the model the selection reports; returns null when nothing
		/// is selected, and every caller returns early on null.
		/// </summary>
		private GroupInfoEntity GetSelectedGroupInfo()
		{
			if (this.tvSecurityGroupList.Selection.GetSelected(out var model, out var iterSelected))
			{
				return (GroupInfoEntity)model.GetValue(iterSelected, MODEL_ITEM_COLUMN_ID);
			}
			return null;
		}
		#endregion // Private Functions 
	}
}
