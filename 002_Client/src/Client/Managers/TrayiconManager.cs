/*
 * Owns the application's tray indicator as static state built once in the static constructor. If
 * the tray icon file is missing from the application home directory, it is copied there from an
 * embedded resource. An Indicator with a TrayiconMenu is then created. RefreshIndicator later sets
 * the indicator status from the tray visibility option and the main window state, and refreshes
 * the menu.
 */
using System.IO;
using System.Reflection;
using Client.Helpers;
using Client.Menus;
using Client.Views;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Client.Managers
{
	public static class TrayiconManager
	{
		const string TrayiconFilename = "ApplicationTray.ico";
		static readonly Indicator trayIcon;
		static readonly TrayiconMenu menu;

		static TrayiconManager()
		{
			string trayicon = FileUtils.Combine(FileManager.ApplicationHomeDirectory, TrayiconFilename);
			if (!File.Exists(trayicon))
			{
				string fullResourceName = ResourceHelper.GetFullResourceNameFromQualifiedName("Resources.Images.ApplicationTray.ico");
				Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(fullResourceName);
				if (stream != null)
				{
					using (var file = new FileStream(trayicon, FileMode.CreateNew))
					{
						stream.Seek(0, SeekOrigin.Begin);
						stream.CopyTo(file);
					}
				}
			}

			try
			{
				// The menu is assigned inside the initializer, so menu is set whenever trayIcon
				// is. If the indicator library is absent, both stay null and RefreshIndicator does
				// nothing.
				trayIcon = new Indicator("RDM_Indicator", trayicon, IndicatorCategory.ApplicationStatus) { Menu = menu = new TrayiconMenu() };
			}
			catch (System.DllNotFoundException e)
			{
				LogManager.LogDebug(e);
				//We can do nothing if libappindicator3 is not there.
			}

		}
		
		/// <summary>
		/// Auto is active while the main window is not iconified, and Show is always active.
		/// OnlyWhenMinimized is active while the window is not withdrawn. Any other value is
		/// passive.
		/// </summary>
		static IndicatorStatus CurrentStatus
		{
			get
			{
				switch (OptionManager.Options.TrayiconVisibility)
				{
					case UIElementVisibility.Auto:
						if (!UIManager.FrmMain.GetMainWindow().State.HasFlag(Gdk.WindowState.Iconified))
							return IndicatorStatus.Active;
						break;
					case UIElementVisibility.Show:
						return IndicatorStatus.Active;
					case UIElementVisibility.OnlyWhenMinimized:
						if (!UIManager.FrmMain.GetMainWindow().State.HasFlag(Gdk.WindowState.Withdrawn))
							return IndicatorStatus.Active;
						break;
				}
				return IndicatorStatus.Passive;
			}
		}

		public static void RefreshIndicator()
		{
			if (trayIcon != null)
			{
				trayIcon.Status = CurrentStatus;
				menu.Refresh();
			}
		}
	}
}
