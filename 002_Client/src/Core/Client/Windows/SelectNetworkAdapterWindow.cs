/*
 * Lets the user pick a local network adapter and choose whether it is identified by its Name or
 * its Description. LoadNetworkInterfaces fills storeAdapters from
 * NetworkInterface.GetAllNetworkInterfaces, sorted by Name, and labels each row by the current
 * display type. OnDataTypeChange relabels the rows, and AdapterName returns the selected adapter's
 * Name or Description to match. The constructor selects the adapter whose Name or Description
 * equals the given adapterName, ignoring case, and switches the display type to Description when
 * the match was on Description.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Client.Windows
{
	public class SelectNetworkAdapterWindow : BaseModalDialog
	{
		/// <summary>
		/// storeAdapters columns; the NetworkInterface object itself is kept in column 2.
		/// </summary>
		const int STORE_DISPLAYED_NAME = 0;
		const int STORE_ADAPTER_TYPE = 1;
		const int STORE_ADAPTER_VALUE = 2;
		/// <summary>
		/// storeDataType columns: the label and the NetworkAdapterDisplayName value.
		/// </summary>
		const int COMBOBOX_COLUMN_NAME = 0;
		const int COMBOBOX_COLUMN_VALUE = 1;
#pragma warning disable CS0649
		[Gtk.Builder.Object] Gtk.ComboBox cbDataType;
		[Gtk.Builder.Object] Gtk.ListStore storeDataType;
		[Gtk.Builder.Object] Gtk.TreeView tvAdapters;
		[Gtk.Builder.Object] Gtk.ListStore storeAdapters;
		[Gtk.Builder.Object] Gtk.Button butOk;
#pragma warning restore CS0649

		public SelectNetworkAdapterWindow(string adapterName = "") : this(adapterName, Client.Helpers.BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/SelectNetworkAdapterWindow.cs"))
		{
		}

		private SelectNetworkAdapterWindow(string adapterName, Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			// Runs before the combobox is populated. Unless the combobox already has an active
			// row, CurrentDataType reads as All here, and rows show adapter names.
			LoadNetworkInterfaces();

			// Returning true stops at the first match. Name is compared before Description, so a
			// Name match keeps the current display type.
			storeAdapters.Foreach((model, path, iter) =>
				{
					var adapter = model.GetValue(iter, STORE_ADAPTER_VALUE) as NetworkInterface;
					if (adapter == null)
					{
						return false;
					}

					if (string.Equals(adapter.Name, adapterName, StringComparison.InvariantCultureIgnoreCase))
					{
						tvAdapters.Selection.SelectIter(iter);
						return true;
					}

					if (string.Equals(adapter.Description, adapterName, StringComparison.InvariantCultureIgnoreCase))
					{
						tvAdapters.Selection.SelectIter(iter);
						CurrentDataType = NetworkAdapterDisplayName.Description;
						return true;
					}
					return false;
				});

			Client.Helpers.EnumHelper.PopulateLocalized<NetworkAdapterDisplayName>(cbDataType, (value) => value == NetworkAdapterDisplayName.All);
		}

		public string AdapterName
		{
			get
			{
				var adapter = CurrentAdapter;
				
				if (adapter == null)
				{
					return null;
				}

				// All returns the adapter's Name; any other display type returns its Description.
				return CurrentDataType == NetworkAdapterDisplayName.All ? adapter.Name : adapter.Description;
			}
		}

		NetworkInterface CurrentAdapter
		{
			get
			{
				// Null when no row is selected. AdapterName, the OK button's sensitivity and OnOk
				// all depend on this.
				if (!tvAdapters.Selection.GetSelected(out var iter))
				{
					return null;
				}

				return storeAdapters.GetValue(iter, STORE_ADAPTER_VALUE) as NetworkInterface;
			}
		}

		NetworkAdapterDisplayName CurrentDataType
		{
			get
			{
				// No active combobox row counts as All.
				if (!cbDataType.GetActiveIter(out var iter))
				{
					return NetworkAdapterDisplayName.All;
				}

				return (NetworkAdapterDisplayName)storeDataType.GetValue(iter, COMBOBOX_COLUMN_VALUE);
			}

			set
			{
				storeDataType.Foreach((model, path, iter) =>
					{
						// Stops at the first row without an enum value, or at the matching row,
						// which it makes active. If nothing matches, the active row is unchanged.
						if (!(model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is NetworkAdapterDisplayName dataType))
						{
							return true;
						}

						if (dataType != value)
						{
							return false;
						}

						cbDataType.SetActiveIter(iter);
						return true;
					});
			}
		}

		void LoadNetworkInterfaces()
		{
			// Reads the selected adapter before clearing the store, so a refresh reselects the
			// same adapter. Only the first adapter whose Name or Description matches, ignoring
			// case, is selected.
			var adapterName = AdapterName;
			storeAdapters.Clear();
			var adapterSelected = false;
			var adapters = NetworkInterface.GetAllNetworkInterfaces().OrderBy(t => t.Name).ToArray();

			var dataType = CurrentDataType;
			foreach (var adapter in adapters)
			{
				var item = storeAdapters.AppendValues(
					dataType == NetworkAdapterDisplayName.All ?
						adapter.Name :
						adapter.Description,
					adapter.NetworkInterfaceType.ToString(),
					adapter);

				if (adapterSelected)
				{
					continue;
				}

				if (!string.Equals(adapter.Name, adapterName, StringComparison.InvariantCultureIgnoreCase) &&
					!string.Equals(adapter.Description, adapterName, StringComparison.InvariantCultureIgnoreCase))
				{
					continue;
				}

				tvAdapters.Selection.SelectIter(item);
				adapterSelected = true;
			}
		}

		void OnDataTypeChange(object sender, EventArgs args)
		{
			var dataType = CurrentDataType;
			storeAdapters.Foreach((model, path, iter) =>
				{
					// Stops at the first row without a NetworkInterface. Every row that
					// LoadNetworkInterfaces adds has one.
					if (!(model.GetValue(iter, STORE_ADAPTER_VALUE) is NetworkInterface adapter))
					{
						return true;
					}

					model.SetValue(iter, STORE_DISPLAYED_NAME, dataType == NetworkAdapterDisplayName.All ? adapter.Name : adapter.Description);
					return false;
				});
		}

		void OnSelectionChange(object sender, EventArgs args)
		{
			butOk.Sensitive = CurrentAdapter != null;
		}

		void OnSelectionActivate(object sender, Gtk.RowActivatedArgs args)
		{
			// Activating a row goes through the same path as pressing OK.
			butOk.Click();
		}
		
		void OnRefresh(object sender, EventArgs args)
		{
			LoadNetworkInterfaces();
		}

		void OnOk(object sender, EventArgs args)
		{
			// Without a selection the dialog stays open.
			if (CurrentAdapter == null)
			{
				return;
			}

			Respond(Gtk.ResponseType.Ok);
			Hide();
		}
	}
}
