/*
 * Builds the tray indicator's popup menu from a builder UI definition. Four of its items are kept
 * in a list so that Refresh can re-evaluate their visibility and sensitivity. The public On*
 * handlers restore, iconify, maximize or quit the main application window.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Menus
{
	public class TrayiconMenu : Menu
	{
		public TrayiconMenu() : this(BuilderHelper.CreateBuilder(BuilderHelper.GetSourceCodeFilePath()))
		{
		}

		/// <summary>
		/// Wraps an existing native menu item and hides the widget's Visible and Sensitive with
		/// predicates that default to true. RefreshState evaluates those predicates and writes the
		/// results to the real widget properties.
		/// </summary>
		class TrayiconButton : MenuItem
		{
			public new Func<bool> Visible { get; set; } = () => true;
			public new Func<bool> Sensitive { get; set; } = () => true;

			public TrayiconButton(IntPtr raw) : base(raw)
			{
				base.Visible = true;
				base.Sensitive = true;
			}

			public void RefreshState()
			{
				base.Visible = Visible.Invoke();
				base.Sensitive = Sensitive.Invoke();
			}
		}

		readonly List<TrayiconButton> menuItems = new List<TrayiconButton>();

		TrayiconMenu(Builder builder) : base(builder.GetRawOwnedObject("TrayiconMenu"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			menuItems.Add(new TrayiconButton(builder.GetRawOwnedObject("mnuOpen")));
			menuItems.Add(new TrayiconButton(builder.GetRawOwnedObject("mnuMaximize")));
			menuItems.Add(new TrayiconButton(builder.GetRawOwnedObject("mnuMinimize")));
			menuItems.Add(new TrayiconButton(builder.GetRawOwnedObject("mnuQuit")));

			// Applies the predicates once so the items start in their computed state.
			this.Refresh();
		}

		public void Refresh()
		{
			menuItems.ForEach(item => item.RefreshState());
		}

		public void OnOpen(object sender, EventArgs args)
		{
			UIManager.RestoreApplication(UIManager.FrmMain, false);
		}

		public void OnMinimize(object sender, EventArgs args)
		{
			((Window)UIManager.FrmMain)?.Iconify();
		}

		public void OnMaximize(object sender, EventArgs args)
		{
			UIManager.MaximizeApplication();
		}

		public void OnQuit(object sender, EventArgs args)
		{
			UIManager.RestoreApplication(UIManager.FrmMain, false);
			ActionManager.QuitApplication();
		}
	}
}
