/*
 * Lets the user review import items in a checkable list before they are imported. LoadItems sorts
 * the given items and adds one checked store row for each item whose Tag is a Connection of a
 * valid type. The select-all, select-new and per-row toggle handlers then change the selected
 * column, and OnEdit opens the connection editor and rewrites the row. When the dialog closes, the
 * caller reads SelectedImportItems and ChangeID. Each row keeps the ImportItem object in its last
 * model column, so reads and edits get the object back from the store.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Windows
{
	public class ImportItemsWindow : BaseModalDialog
	{
		/// <summary>
		/// Indices into storeImports. The model has eight columns, with the selected flag at 6 and
		/// the ImportItem object last at 7.
		/// </summary>
		const int MODEL_COLUMN_NAME = 0;
		const int MODEL_COLUMN_ENTRYTYPE = 1;
		const int MODEL_COLUMN_HOST = 2;
		const int MODEL_COLUMN_FOLDER = 3;
		const int MODEL_COLUMN_EXISTINGSESSIONS = 4;
		const int MODEL_COLUMN_SOURCE = 5;
		const int MODEL_COLUMN_SELECTED = 6;
		const int MODEL_COLUMN_IMPORTITEM = 7;

		/// <summary>
		/// Indices into treeImports' visible columns, which follow a different order from the
		/// model: the checkbox column comes first and the ImportItem object is not shown.
		/// </summary>
		const int TREE_COLUMN_SELECTED = 0;
		const int TREE_COLUMN_NAME = 1;
		const int TREE_COLUMN_ENTRYTYPE = 2;
		const int TREE_COLUMN_HOST = 3;
		const int TREE_COLUMN_FOLDER = 4;
		const int TREE_COLUMN_EXISTINGSESSIONS = 5;
		const int TREE_COLUMN_SOURCE = 6;
#pragma warning disable CS0649
		[Gtk.Builder.Object] Gtk.TreeView treeImports;
		[Gtk.Builder.Object] Gtk.ListStore storeImports;
		[Gtk.Builder.Object] Gtk.Button butSelectAll;
		[Gtk.Builder.Object] Gtk.CheckButton chkChangeID;
#pragma warning restore CS0649

		public ImportItemsWindow() : this(BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/ImportItemsWindow.cs"))
		{
		}

		private ImportItemsWindow(Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			// Titles are set from resources for the six text columns only; the checkbox column at
			// index 0 is left as the builder defines it.
			treeImports.Columns[TREE_COLUMN_NAME].Title = Daldevel.RemoteDesktopManager.Properties.UIResources.gbName;
			treeImports.Columns[TREE_COLUMN_ENTRYTYPE].Title = Daldevel.RemoteDesktopManager.Properties.UIResources.gbEntryType;
			treeImports.Columns[TREE_COLUMN_HOST].Title = Daldevel.RemoteDesktopManager.Properties.UIResources.gbHost;
			treeImports.Columns[TREE_COLUMN_FOLDER].Title = Daldevel.RemoteDesktopManager.Properties.UIResources.gbFolder;
			treeImports.Columns[TREE_COLUMN_EXISTINGSESSIONS].Title = Daldevel.RemoteDesktopManager.Properties.UIResources.gbExistingSessions;
			treeImports.Columns[TREE_COLUMN_SOURCE].Title = Daldevel.RemoteDesktopManager.Properties.UIResources.gbSource;

			// Skip(1) passes over the checkbox column. Every text renderer in the other columns is
			// given a width of 30 characters and ellipsized at the end.
			treeImports.Columns.Skip(1).ForEach(column =>
				{
					column.Cells.ForEach(cell =>
						{
							if (cell is Gtk.CellRendererText render)
							{
								render.WidthChars = 30;
								render.Ellipsize = Pango.EllipsizeMode.End;
							}
						});
				});
		}

		public RemoteDesktopManager.AddOn.ImportItem[] SelectedImportItems
		{
			get
			{
				var list = new List<RemoteDesktopManager.AddOn.ImportItem>();

				// Walks every row, and returning false from the callback keeps Foreach going. If
				// no row is checked, the result is an empty array.
				storeImports.Foreach((model, path, iter) =>
					{
						if ((bool)model.GetValue(iter, MODEL_COLUMN_SELECTED))
						{
							list.Add((RemoteDesktopManager.AddOn.ImportItem)model.GetValue(iter, MODEL_COLUMN_IMPORTITEM));
						}

						return false;
					});

				return list.ToArray();
			}
		}

		public bool ChangeID => chkChangeID.Active;

		public void LoadItems(RemoteDesktopManager.AddOn.ImportItem[] items)
		{
			// Sorts the caller's array in place, by Group and then by Name, using ordinal
			// comparison. For example, within one group "Zeta" sorts before "alpha" because 'Z'
			// (90) is below 'a' (97).
			Array.Sort(items,
				(item1, item2) => item1.Group == item2.Group ?
					string.CompareOrdinal(item1.Name, item2.Name) :
					string.CompareOrdinal(item1.Group, item2.Group));

			foreach (var importItem in items)
			{
				// Items whose Tag is not a Connection, or whose connection type the descriptor
				// rejects, get no row and so can never be returned by SelectedImportItems.
				if (importItem.Tag is Connection connection &&
					ApplicationManager.Descriptor.IsValidConnectionType(connection.ConnectionType))
				{
					importItem.ExistList = Kernel.ImportExportService.ExistList(connection.Host, connection.Host);

					// Values must follow the MODEL_COLUMN order. Every row starts checked.
					storeImports.AppendValues(
						importItem.Name,
						connection.ConnectionTypeName,
						importItem.Host,
						connection.Group,
						importItem.ExistList,
						connection.ImportSource,
						true,
						importItem);
				}
			}
		}

		void OnEdit(object sender, EventArgs args)
		{
			// Acts only on the selected row. It does nothing when no row is selected, when the row
			// holds no ImportItem, or when the item's Tag is not a Connection.
			if (!treeImports.Selection.GetSelected(out var model, out var iter))
			{
				return;
			}

			if (!(model.GetValue(iter, MODEL_COLUMN_IMPORTITEM) is RemoteDesktopManager.AddOn.ImportItem item))
			{
				return;
			}

			if (!(item.Tag is Connection connection))
			{
				return;
			}

			var parameters = new ConnectionEditorParameters
			{
				Connection = connection
			};

			// After an edit, the item's group, name, host and exist list are re-read from the
			// connection object that was passed to the editor. A null result, or one that is not
			// Edited, leaves the row unchanged.
			if (Kernel.UIService.ShowConnectionEditor(parameters) is ConnectionEditorResult result)
			{
				if (result.Edited)
				{
					item.Group = connection.Group;
					item.Name = connection.Name;
					// Web browser entries show the URL of their data entry as the host, not
					// connection.Host.
					item.Host = connection.ConnectionType == ConnectionType.WebBrowser ? connection.DataEntry.Url : connection.Host;
					item.ExistList = Kernel.ImportExportService.ExistList(connection.Host, connection.Host);
					item.Tag = connection;

					// Rewrites every column in model order and carries over the current selected
					// flag, so editing neither checks nor unchecks the row.
					storeImports.SetValues(iter,
						item.Name,
						connection.ConnectionTypeName,
						item.Host,
						connection.Group,
						item.ExistList,
						connection.ImportSource,
						model.GetValue(iter, MODEL_COLUMN_SELECTED),
						item);
				}
			}
		}

		void OnSelectAll(object sender, EventArgs args)
		{
			storeImports.Foreach((model, path, iter) =>
				{
					// Sets true only when the sender is butSelectAll. Any other widget wired to
					// this handler unchecks every row.
					model.SetValue(iter, MODEL_COLUMN_SELECTED, sender == butSelectAll);
					return false;
				});
		}

		void OnSelectNew(object sender, EventArgs args)
		{
			storeImports.Foreach((model, path, iter) =>
				{
					// Checks the rows whose existing-sessions text is null, empty or whitespace,
					// and unchecks all the others.
					model.SetValue(iter, MODEL_COLUMN_SELECTED, string.IsNullOrWhiteSpace((string)model.GetValue(iter, MODEL_COLUMN_EXISTINGSESSIONS)));
					return false;
				});
		}

		void OnSelectItem(object sender, Gtk.ToggledArgs args)
		{
			// args.Path is the tree path string of the toggled row. A path that does not resolve
			// to a row is ignored; otherwise the row's flag is inverted.
			if (storeImports.GetIterFromString(out var iter, args.Path))
			{
				storeImports.SetValue(iter, MODEL_COLUMN_SELECTED, !(bool)storeImports.GetValue(iter, MODEL_COLUMN_SELECTED));
			}
		}
	}
}
