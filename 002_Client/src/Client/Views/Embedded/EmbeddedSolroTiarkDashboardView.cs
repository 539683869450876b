/*
 * Drives a dashboard view that logs in for a token, fills a safe combo box, lists the accounts of
 * the chosen safe and starts connections for the selected account. The constructor runs Login,
 * then LoadSafes, then the PVWA and PSM menu builders. A null token means logged out, and
 * SetControlStates uses it to drive the login, safe, refresh and connect controls. Choosing a safe
 * calls RefreshAccounts, which fills storeAccounts with the account object in column 4;
 * SelectedAccount reads it back from there. A 30-second timer repeats the refresh when
 * auto-refresh is checked, and each load stops the timer and restarts it in its finally block.
 */
namespace Client.Views.Embedded
{
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
	using Daldevel.RemoteDesktopManager.Managers;
	using Daldevel.RemoteDesktopManager.Properties;
	using Daldevel.Utils;
	using Gtk;
	using System;
	using System.Timers;
	using Client.Helpers;
	using Client.Windows.Select;
	using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

	public class EmbeddedSolroTiarkDashboardView : BaseEmbeddedView
	{
		/// <summary>
		/// Column indices in storeSafe: 0 holds the display text and 1 holds the SafeComboItem.
		/// </summary>
		private const int COMBO_BOX_STRING = 0;
		private const int COMBO_BOX_VALUE = 1;
		/// <summary>
		/// Column of storeAccounts that holds the account object itself; it matches the fifth value
		/// appended in RefreshAccounts.
		/// </summary>
		private const int TV_COLUMN_VALUE = 4;

		[Builder.Object] private readonly Gtk.Button butLogin;
		[Builder.Object] private readonly Gtk.Button butLogout;
		[Builder.Object] private readonly ComboBox cbSafe;
		[Builder.Object] private readonly ListStore storeSafe;
		[Builder.Object] private readonly MenuButton butConnectPVWA;
		[Builder.Object] private readonly MenuButton butConnectUsingPSM;
		[Builder.Object] private readonly Button butConnectToHost;
		[Builder.Object] private readonly Button butRefresh;
		[Builder.Object] private readonly CheckButton chkAutoRefresh;
		[Builder.Object] private readonly TreeView tvAccounts;
		[Builder.Object] private readonly ListStore storeAccounts;
		[Builder.Object] private readonly Menu menuPVWA;
		[Builder.Object] private readonly Menu menuPSM;
		[Builder.Object] private readonly Menu menuAccounts;
		[Builder.Object] private readonly Menu subMenuPVWA;
		[Builder.Object] private readonly Menu subMenuPSM;
		[Builder.Object] private readonly MenuItem mnuConnectPVWA;
		[Builder.Object] private readonly MenuItem mnuConnectPSM;
		[Builder.Object] private readonly MenuItem mnuConnectToHost;
		/// <summary>
		/// Fires every 30000 ms (30 s) once started; LoadSafes and RefreshAccounts are what start
		/// it.
		/// </summary>
		private readonly Timer refreshTimer;
		private string token;
		/// <summary>
		/// Starts true, so PSM connect stays allowed when no PSM server ID is configured; it
		/// becomes false only when the configured server or its components are missing.
		/// </summary>
		private bool psmServerFound = true;
		/// <summary>
		/// Safe to restore when the browse dialog opened from the combo box is cancelled.
		/// </summary>
		private SolroTiarkSafe oldSafe;

		#region Interface

		public EmbeddedSolroTiarkDashboardView(EmbeddedConnectionResult embeddedConnectionResult)
			: this(embeddedConnectionResult, BuilderHelper.CreateBuilder())
		{

		}

		/// <summary>
		/// Autoconnect has to run before Translate and the loads because it fills the
		/// Builder.Object fields. Login runs before LoadSafes because LoadSafes does nothing
		/// without a token.
		/// </summary>
		private EmbeddedSolroTiarkDashboardView(EmbeddedConnectionResult embeddedConnectionResult, Builder builder)
			: base(embeddedConnectionResult, builder.GetRawOwnedObject("MainView"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);
			BuilderHelper.Translate(this.menuAccounts);

			refreshTimer = new Timer(30000);
			refreshTimer.Elapsed += OnRefreshTimerTick;

			Login();
			LoadSafes();
			LoadPVWAConnectionComponents();
			LoadPSMConnectionComponents();
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Returns null when no row is selected or when column 4 does not hold an account.
		/// </summary>
		private SolroTiarkAccountV10 SelectedAccount
		{
			get
			{
				if (tvAccounts.Selection.GetSelected(out var model, out var iter))
				{
					return model.GetValue(iter, TV_COLUMN_VALUE) as SolroTiarkAccountV10;
				}
				return null;
			}
		}

		/// <summary>
		/// Selects the first combo row whose safe has the same name, using current-culture
		/// comparison and treating a null name as empty. Null clears the selection (Active = -1),
		/// and no match leaves the selection as it was.
		/// </summary>
		private SolroTiarkSafe SelectedSafe
		{
			set
			{
				// The safe change event handling is blocked while the selection is set.
				this.cbSafe.Changed -= this.OnSafeChange;
				try
				{
					if (value == null)
					{
						this.cbSafe.Active = -1;
						return;
					}
					this.storeSafe.Foreach((model, path, iter) =>
					{
						if (!(model.GetValue(iter, COMBO_BOX_VALUE) is SafeComboItem item))
						{
							return false;
						}
						if (item.Type != SafeComboItemType.Safe || !(item.Value is SolroTiarkSafe safe))
						{
							return false;
						}
						if (!string.Equals(value.SafeName ?? string.Empty, safe.SafeName, StringComparison.CurrentCulture))
						{
							return false;
						}
						// Returning true stops Foreach, so only the first matching row is
						// activated.
						this.cbSafe.SetActiveIter(iter);
						return true;
					});
				}
				finally
				{
					// Re-hooked in finally so the handler comes back on the null early return too.
					this.cbSafe.Changed += this.OnSafeChange;
				}
			}
		}

		/// <summary>
		/// The flag is true only for the "show all" entry. For a Browse entry, the dialog opens
		/// only when prompt is true, and a cancel or a non-prompting call yields (null, false).
		/// </summary>
		private (SolroTiarkSafe safe, bool showAll) GetCurrentSafe(bool prompt = false)
		{
			if (!cbSafe.GetActiveIter(out var iter))
			{
				return (null, false);
			}

			if (!(storeSafe.GetValue(iter, COMBO_BOX_VALUE) is SafeComboItem item))
			{
				return (null, false);
			}

			switch (item.Type)
			{
				case SafeComboItemType.Safe:
					return (item.Value as SolroTiarkSafe, false);
				case SafeComboItemType.Browse:
					if (!prompt)
					{
						return (null, false);
					}

					var window = new SelectSolroTiarkSafeWindow(this.Connection.SolroTiarkDashboard.Host, this.Connection.SolroTiarkDashboard.GetResolvedVirtualDirectory(), this.token);
					try
					{
						if (window.Run() != (int)Gtk.ResponseType.Ok)
						{
							return (null, false);
						}
						this.SelectedSafe = window.Safe;
						return (window.Safe, false);
					}
					finally
					{
						// Destroyed on every path, including after Ok, once the chosen safe has
						// been read.
						window.Destroy();
					}
				case SafeComboItemType.ShowAll:
					return (null, true);
			}

			return (null, false);
		}

		/// <summary>
		/// The token is set only when the manager login returns. A user cancel is ignored and any
		/// other exception is logged, so a failed login leaves the previous token in place.
		/// </summary>
		private void Login()
		{
			UIManager.ShowWaitProgress(MsgResources.Login);
			try
			{
				this.token = SolroTiarkDashboardManager.Login(this.Connection.SolroTiarkDashboard);
			}
			catch (UserCancelConnectionException)
			{

			}
			catch (Exception ex)
			{
				LogManager.LogDebug(ex.Message, DebugLevel.Error);
			}
			finally
			{
				UIManager.HideWaitProgress();
			}
		}

		private void LoadSafes()
		{
			if (this.token == null)
			{
				this.SetControlStates();
				return;
			}

			UIManager.ShowWaitProgress(MsgResources.LoadingSafeList);
			this.refreshTimer.Stop();
			// Cleared before fetching, so an empty or failed fetch leaves the combo box empty.
			this.storeSafe.Clear();

			try
			{
				var (safes, totalcount) = SolroTiarkManager.GetSafes(
					this.Connection.SolroTiarkDashboard.Host, 
					this.Connection.SolroTiarkDashboard.GetResolvedVirtualDirectory(), 
					this.token, 
					11, 
					0, 
					"");

				// If we couldn't fetch the safes, abort now.
				if (safes == null || safes.Length <= 0)
				{
					// Early returns still run the finally block, which hides progress, restarts
					// the timer and updates the controls.
					return;
				}

				if (!totalcount.HasValue)
				{
					return;
				}

				// When there are many safes, only a few are listed along with the browse and show all options.
				int retrievalCount = totalcount.Value;
				// Example: a total of 25 lists 5 safes, then "show all", then "browse" if more
				// than 5 came back. A total of 7 lists all 7 and relies on safes holding at least
				// that many entries.
				if (totalcount.Value > 10)
				{
					retrievalCount = 5;
				}

				for (int i = 0; i < retrievalCount; i++)
				{
					this.storeSafe.AppendValues(safes[i].SafeName, new SafeComboItem(SafeComboItemType.Safe, safes[i]));
				}

				this.storeSafe.AppendValues(UIResources.lblShowAll, new SafeComboItem(SafeComboItemType.ShowAll, UIResources.lblShowAll));

				if (safes.Length > retrievalCount)
				{
					this.storeSafe.AppendValues(UIResources.lblBrowse, new SafeComboItem(SafeComboItemType.Browse, UIResources.lblBrowse));
				}
			}
			finally
			{
				UIManager.HideWaitProgress();
				this.refreshTimer.Start();
				this.SetControlStates();
			}
		}

		/// <summary>
		/// An empty safe name, or showAll, sends an empty filter to GetAccounts. A null result
		/// shows an error and leaves the list empty, because it was cleared first.
		/// </summary>
		private void RefreshAccounts(bool showAll = false, string safe = "")
		{
			UIManager.ShowWaitProgress(MsgResources.LoadingAccountList);
			this.refreshTimer.Stop();
			try
			{
				this.storeAccounts.Clear();

				var accounts = SolroTiarkManager.GetAccounts(
					this.Connection.SolroTiarkDashboard.Host,
					this.Connection.SolroTiarkDashboard.GetResolvedVirtualDirectory(),
					this.token,
					showAll || string.IsNullOrEmpty(safe) ? String.Empty : safe,
					0
				);
				if (accounts == null)
				{
					UIManager.ShowErrorMessage(MsgResources.AnErrorOccuredWhileFetchingTheAccounts);
					return;
				}

				for (var i = 0; i < accounts.Count; i++)
				{
					// Values go in column order: name, address, platform, safe name, and then the
					// account object at TV_COLUMN_VALUE.
					this.storeAccounts.AppendValues(accounts[i].Name, accounts[i].Address, accounts[i].PlatformID, accounts[i].SafeName, accounts[i]);
				}
				return;
			}
			finally
			{
				UIManager.HideWaitProgress();
				this.SetControlStates();
				this.refreshTimer.Start();
			}
		}

		private void LoadPSMConnectionComponents()
		{

			if (string.IsNullOrEmpty(this.Connection.SolroTiarkDashboard.PSMServerConnectionID))
			{
				return;
			}

			var psmServer = EngineCurrencyManager.DataSourceEngine.FindConnection(this.Connection.SolroTiarkDashboard.PSMServerConnectionID);
			if (psmServer == null)
			{
				this.psmServerFound = false;
				return;
			}

			var components = psmServer.SolroTiarkPSM.ComponentList;

			if (ArrayUtils.IsNullOrEmpty(components))
			{
				this.psmServerFound = false;
				return;
			}
			// Each component gets its own item in both menus, because a widget can have only one
			// parent. The item label is the component name that OnConnectUsingPSM later passes on.
			var menus = new[] { this.menuPSM, subMenuPSM };
			menus.ForEach(m => m.ClearWidgets());

			foreach (var component in components)
			{
				foreach (var menu in menus)
				{
					var item = new MenuItem(component) { Visible = true };
					item.Activated += OnConnectUsingPSM;
					menu.Add(item);
				}
			}
		}

		private void LoadPVWAConnectionComponents()
		{
			// With no components, the PVWA menu button is disabled and the menus are left as they
			// were.
			if (ArrayUtils.IsNullOrEmpty(this.Connection.SolroTiarkDashboard.ComponentList))
			{
				this.butConnectPVWA.Sensitive = false;
				return;
			}

			var menus = new[] { this.menuPVWA, subMenuPVWA };
			menus.ForEach(m => m.ClearWidgets());

			foreach (var component in this.Connection.SolroTiarkDashboard.ComponentList)
			{
				foreach (var menu in menus)
				{
					var item = new MenuItem(component) { Visible = true };
					item.Activated += OnConnectUsingPVWA;
					menu.Add(item);
				}
			}
		}

		private void SetControlStates()
		{
			// Login and Logout buttons swap visibility on whether a token is held.
			this.butLogin.Visible = this.token == null;
			this.butLogout.Visible = this.token != null;

			this.cbSafe.Sensitive = this.token != null;
			this.butConnectToHost.Visible = this.mnuConnectToHost.Visible = this.Connection.SolroTiarkDashboard.AllowConnectHost;
			// The PVWA button and menu item are hidden here regardless of settings; only their
			// sensitivity is computed below.
			this.butConnectPVWA.Visible = this.mnuConnectPVWA.Visible = false;
			this.butConnectUsingPSM.Visible = this.mnuConnectPSM.Visible = this.Connection.SolroTiarkDashboard.AllowConnectPSM;

			// Every connect action needs both a token and a selected account, and PSM also needs
			// psmServerFound.
			this.butConnectToHost.Sensitive = this.mnuConnectToHost.Sensitive = this.token != null && this.SelectedAccount != null;
			this.butConnectPVWA.Sensitive = this.mnuConnectPVWA.Sensitive = this.token != null && this.SelectedAccount != null;
			this.butConnectUsingPSM.Sensitive = this.mnuConnectPSM.Sensitive = this.token != null && this.SelectedAccount != null && this.psmServerFound;
			this.butRefresh.Sensitive = this.token != null;
		}

		#endregion

		#region Events

		private void OnRefreshTimerTick(object sender, ElapsedEventArgs args)
		{
			// Does nothing unless auto-refresh is checked and a token is held.
			if (!this.chkAutoRefresh.Active || this.token == null)
			{
				return;
			}

			// prompt is false so a timer tick never opens the browse dialog; with Browse or
			// nothing selected it returns and skips the refresh.
			var (safe, showAll) = GetCurrentSafe(false);

			if (safe == null && !showAll)
			{
				return;
			}

			this.RefreshAccounts(showAll, safe?.SafeName);
		}

		private void OnLogin(object sender, EventArgs args)
		{
			Login();
			// Reloading the safes after a new login repopulates the combo box and re-arms the
			// timer.
			LoadSafes();
		}

		private void OnLogout(object sender, EventArgs args)
		{
			if (this.token == null)
			{
				return;
			}

			UIManager.ShowWaitProgress(MsgResources.Login);
			try
			{
				// The stores and the token are cleared only if Logoff returns without throwing;
				// the finally block still refreshes the controls either way.
				SolroTiarkManager.Logoff(
					Connection.SolroTiarkDashboard.Host, 
					Connection.SolroTiarkDashboard.GetResolvedVirtualDirectory(), 
					SolroTiarkDashboardManager.GetAPIVersion(Connection.SolroTiarkDashboard), 
					this.token);
				this.storeSafe.Clear();
				this.storeAccounts.Clear();
				this.token = null;
			}
			finally
			{
				UIManager.HideWaitProgress();
				this.SetControlStates();
			}
		}

		private void OnRefresh(object sender, EventArgs args)
		{
			// Unlike the timer, a manual refresh passes prompt true, so a Browse entry opens the
			// safe picker.
			var (safe, showAll) = GetCurrentSafe(true);

			if (safe == null && !showAll)
			{
				return;
			}

			this.RefreshAccounts(showAll, safe?.SafeName);
		}

		private void OnConnectUsingPVWA(object sender, EventArgs args)
		{

			if (!(sender is MenuItem menuItem))
			{ 
				return;
			}

			// The activated item's label is the component name chosen from the PVWA menu.
			SolroTiarkDashboardManager.ConnectPVWA(Connection, SelectedAccount, this.token, menuItem.Label);
		}

		private void OnConnectUsingPSM(object sender, EventArgs args)
		{
			if (!(sender is MenuItem menuItem))
			{
				return;
			}

			SolroTiarkDashboardManager.ConnectUsingPSM(Connection, SelectedAccount, this.token, menuItem.Label);
		}

		private void OnConnectToHost(object sender, EventArgs args)
		{
			SolroTiarkDashboardManager.ConnectToHost(Connection, SelectedAccount, this.token);
		}

		/// <summary>
		/// Runs only for user-driven changes, because the SelectedSafe setter unhooks this handler
		/// while it selects.
		/// </summary>
		private void OnSafeChange(object sender, EventArgs args)
		{
			if (!cbSafe.GetActiveIter(out var iter))
			{
				return;
			}

			var item = (SafeComboItem)storeSafe.GetValue(iter, COMBO_BOX_VALUE);

			var safe = string.Empty;

			switch (item.Type)
			{
				case SafeComboItemType.Safe:
					safe = (item.Value as SolroTiarkSafe)?.SafeName;
					break;
				case SafeComboItemType.Browse:
					var window = new SelectSolroTiarkSafeWindow(this.Connection.SolroTiarkDashboard.Host, this.Connection.SolroTiarkDashboard.GetResolvedVirtualDirectory(), this.token);
					try
					{
						// On cancel, the combo goes back to oldSafe and no refresh happens.
						if (window.Run() != (int)Gtk.ResponseType.Ok)
						{
							this.SelectedSafe = this.oldSafe;
							return;
						}
						this.SelectedSafe = window.Safe;
						this.oldSafe = item.Value as SolroTiarkSafe;
						safe = window.Safe.SafeName;
					}
					finally
					{
						window.Destroy();
					}
					break;
				case SafeComboItemType.ShowAll:
					// Lists the accounts of all safes, with no safe filter.
					RefreshAccounts(true, "");
					return;
			}

			RefreshAccounts(false, safe);
		}

		private void OnButtonReleased(object sender, ButtonReleaseEventArgs args)
		{
			args.RetVal = true;
			// Button 3 is the right mouse button in GDK; RetVal is set to true before the check,
			// so every release is marked as handled.
			if (args.Event.Button != 3)
			{
				return;
			}

			// Show the menu only when an account is selected
			if (this.SelectedAccount != null)
			{
				menuAccounts.Popup();
			}
		}

		private void OnSelectedChange(object sender, EventArgs args)
		{
			this.SetControlStates();
		}
		#endregion

		/// <summary>
		/// Marks what a safe combo row does: a concrete safe, the browse dialog, or all accounts.
		/// </summary>
		private enum SafeComboItemType
		{
			ShowAll,
			Browse,
			Safe,
		}

		/// <summary>
		/// Payload of storeSafe column 1. Value is a SolroTiarkSafe for Safe rows and the label
		/// string for the other rows.
		/// </summary>
		private class SafeComboItem
		{
			// ReSharper disable once UnusedAutoPropertyAccessor.Local
			public object Value { get; private set; }

			// ReSharper disable once UnusedAutoPropertyAccessor.Local
			public SafeComboItemType Type { get; private set; }

			public SafeComboItem(SafeComboItemType type, object value)
			{
				this.Type = type;
				this.Value = value;
			}

			/// <summary>
			/// Gives the row's display text: the string value, or the safe's name, or empty for
			/// anything else.
			/// </summary>
			public override string ToString()
			{
				if (this.Value is string s)
				{
					return s;
				}

				if (this.Value is SolroTiarkSafe safe)
				{
					return safe.SafeName;
				}

				return string.Empty;
			}
		}
	}
}
