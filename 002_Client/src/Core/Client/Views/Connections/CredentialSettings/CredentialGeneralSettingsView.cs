/*
 * Edits the name and folder (group) of a credential entry held in a Connection. The constructor
 * fills the name box and builds the folder combo from cached entries, then records the starting
 * folder in OldGroup. The browse handler opens a group picker and selects the matching combo row.
 * Save checks the name and writes the name and the combo text back. Loading, browsing and
 * CurrentGroup all share the combo's single text column.
 */
using Daldevel.Utils;
using System;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.OptionsSubFields;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Client.Views.Connections.CredentialSettings
{
	public class CredentialGeneralSettingsView : BaseConnectionSettingsView, IGeneralSettingsView
	{
		/// <summary>
		/// Index of the only model column. CurrentGroup and the browse handler's row search both
		/// read it.
		/// </summary>
		private const int COMBOBOX_COLUMN_TEXT = 0;

		[Builder.Object] private readonly ComboBox cbFolderList;
		[Builder.Object] private readonly ListStore folderStore;
		[Builder.Object] private readonly Entry txtName;
		[Builder.Object] private readonly Image imgConnectionImage;

		private Connection Connection { get; }
		public string OldGroup { get; set; }
		
		/// <summary>
		/// Returns the text of the active combo row, or empty when no row is active. The blank row
		/// added by LoadGroups also returns empty, so both cases mean no folder.
		/// </summary>
		public string CurrentGroup
		{
			get
			{
				if (cbFolderList.GetActiveIter(out TreeIter iter))
				{
					return cbFolderList.Model?.GetValue(iter, COMBOBOX_COLUMN_TEXT) as string;
				}

				return string.Empty;
			}
		}

		public CredentialGeneralSettingsView(Connection connection, string selectedGroup = null) : this(connection, BuilderHelper.CreateBuilder(), selectedGroup) {}

		/// <summary>
		/// Autoconnect binds the [Builder.Object] fields, so it must run before they are touched.
		/// LoadGroups comes last because it reads the connection's name and group.
		/// </summary>
		private CredentialGeneralSettingsView(Connection connection, Builder builder, string selectedGroup = null) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);
			this.Translate();

			Connection = connection;
			
			imgConnectionImage.Pixbuf = connection.LargeImage.ToPixbuf();
			txtName.Text = connection.Name;

			LoadGroups(connection, selectedGroup);
		}

		/// <summary>
		/// An empty name shows an error and returns false with nothing written. Otherwise the name
		/// and the current combo text are copied into the connection.
		/// </summary>
		public override bool Save()
		{
			if (string.IsNullOrEmpty(txtName.Text))
			{
				UIService.ShowErrorMessage(MsgResources.TheCredentialEntryNameIsRequired);
				return false;
			}

			Connection.Name = txtName.Text;
			string newGroup = CurrentGroup;
			Connection.Group = newGroup == string.Empty ? string.Empty : newGroup;

			return true;
		}

		/// <summary>
		/// Has two modes. When there is no preselected group, or the entry already has a name, the
		/// combo lists each distinct group of cached entries whose group allows adding entries.
		/// Those entries come from the private vault engine when it is current, and from the UI
		/// engine otherwise. For an unnamed entry given a group, only that group is shown and the
		/// combo is locked.
		/// </summary>
		private void LoadGroups(Connection connection, string selectedGroup)
		{
			if (selectedGroup == null || connection.Name != string.Empty)
			{
				Connection[] connections = PrivateConnectionManager.IsCurrent ?
					EngineCurrencyManager.PrivateVaultEngine.ConnectionsCache :
					EngineCurrencyManager.CurrentUIEngine.ConnectionsCache;
				var list = new System.Collections.Generic.List<Connection>();
				foreach (var item in connections)
				{
					if(item.GroupDetails.AllowAddEntryInGroup)
						list.Add(item);
				}

				foreach (var group in list.Select(conn => conn.Group).Distinct().ToArray())
				{
					// Groups ending with this entry's own name are left out. For an entry named
					// Web, the group Servers\Web is not offered.
					if (!group.EndsWith(connection.Name))
					{
						var iter = folderStore.AppendValues(group);
						if (group == selectedGroup)
						{
							cbFolderList.SetActiveIter(iter);
						}
					}
				}

				// The blank row is always added last and stands for no folder. It becomes active
				// when the entry has no group; otherwise the row equal to selectedGroup, if any,
				// stays active.
				var nothing = folderStore.AppendValues(string.Empty);
				if (connection.Group == string.Empty)
				{
					cbFolderList.SetActiveIter(nothing);
				}

				// Captured after the selection, so it holds the folder shown at load time.
				OldGroup = CurrentGroup;
			}
			else
			{
				cbFolderList.SetActiveIter(folderStore.AppendValues(selectedGroup));
				cbFolderList.Sensitive = false;
			}

		}

		private void OnBrowseFolder(object sender, EventArgs args)
		{
			SelectGroupWindow selectGroupWindow = new SelectGroupWindow();
			Connection[] connections = PrivateConnectionManager.IsCurrent ?
				PrivateConnectionManager.Connections : ConnectionManager.Connections;

			string group = CurrentGroup;

			// When virtual groups are allowed, the picker gets all connections; otherwise it gets
			// what GetAvailableGroups returns for this entry.
			selectGroupWindow.LoadConnectionList(group, ConnectionManager.DataSourceSettings.AllowVirtualGroups ? connections : GroupConnectionManager.GetAvailableGroups(connections, Connection));

			// The finally block destroys the window on both the cancel return and the OK path.
			try
			{
				if (selectGroupWindow.Run() != (int) ResponseType.Ok)
				{
					return;
				}

				group = GroupConnectionTypeManager.SanitizeGroup(selectGroupWindow.CurrentGroup);
			}
			finally
			{
				selectGroupWindow.Destroy();
			}

			// When department filters are set, empty segments are dropped and the rest are
			// rejoined after a leading separator. Because Aggregate starts from the empty seed,
			// A;;B becomes ;A;B.
			if (!ConnectionManager.DataSource.Filters.Departments.IsNullOrEmpty())
			{
				string[] groups = group.Split(';');
				group = groups.Where(g => !string.IsNullOrEmpty(g)).Aggregate(string.Empty, (p, n) => p + ";" + n);
			}

			// Selects the first row whose text equals the chosen group, and returning true stops
			// the walk. A group with no matching row is not appended, so the selection stays as it
			// was.
			folderStore.Foreach(delegate(ITreeModel model, TreePath path, TreeIter iter)
			{
				var selectedGroup = model.GetValue(iter, COMBOBOX_COLUMN_TEXT) as string;
				if (selectedGroup == null || !selectedGroup.Equals(group))
					return false;

				cbFolderList.SetActiveIter(iter);
				return true;
			});
		}
	}
}
