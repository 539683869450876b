/*
 * Builds the context menu for entries in a connection source from a builder UI definition. The
 * private constructor loads the menu, binds the named items, and pairs each item with an action
 * state from ActionStateManager in an ActionButton. It then applies the current selection's
 * control states to all of those buttons. The public constructor afterwards rewrites the labels of
 * the edit, open, delete, rename and export items to match the selection: a single item, a group
 * or multiple items. It also appends a refactoring submenu when that submenu has entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.Images;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using ActionButton = Client.Views.Controls.ActionButton;

namespace Client.Menus
{
	public class SessionMenu : Menu
	{
		/// <summary>
		/// Chains to the private constructor first. By the time the label logic below runs, Source
		/// and the [Builder.Object] fields are set and the action buttons are already refreshed.
		/// </summary>
		public SessionMenu(IConnectionSource source) : this(source, BuilderHelper.CreateBuilder(BuilderHelper.GetSourceCodeFilePath()))
		{
			// A separate ConnectionControlStates is computed here from the same source. It
			// supplies the selected connections and the group and root flags used to pick labels.
			ConnectionControlStates state = new ConnectionControlStates(source);
			Connection[] connections = state.CurrentConnections;

			// A selected group gets the group wording for Edit, except the root, which keeps the
			// plain label.
			if (state.IsGroupSelected && !state.IsRootSelected)
			{
				mnuEditConnection.Label = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuEditConnection_Group;
			}
			else
			{
				mnuEditConnection.Label = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuEditConnection;
			}

			int selectedCount = connections.Length;
			// Counts the selected connections that are not currently open. Only the group Open
			// label uses this count; every other counted label uses the full selection size.
			int unopenedSelectedCount = connections.Count((c) => !OpenedConnectionManager.IsOpened(c, false));
			// Example: with three selected connections, one already open, and a group selected,
			// the Open label is formatted with 2 and the Delete label with 3. Without the group
			// flag, both would use 3.
			if (selectedCount > 1)
			{
				if (state.IsGroupSelected)
				{
					mnuOpenConnection.Label = string.Format(Daldevel.RemoteDesktopManager.Properties.UIResources.mnuOpenConnection_GroupMultiSelect, unopenedSelectedCount);
					mnuDeleteConnection.Label = string.Format(Daldevel.RemoteDesktopManager.Properties.UIResources.mnuDeleteConnection_GroupMultiSelect, selectedCount);
					mnuRenameConnection.Label = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuRenameConnection_Group;
					// For a group, Rename and Export take fixed labels with no count, unlike the
					// plain multi-select Export.
					mnuExportSelection.Label = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuExportRDMConnection_Group;
				}
				else
				{
					mnuOpenConnection.Label = string.Format(Daldevel.RemoteDesktopManager.Properties.UIResources.mnuOpenConnection_MultiSelect, selectedCount);
					mnuDeleteConnection.Label = string.Format(Daldevel.RemoteDesktopManager.Properties.UIResources.mnuDeleteConnection_MultiSelect, selectedCount);
					mnuRenameConnection.Label = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuRenameConnection;
					mnuExportSelection.Label = string.Format(Daldevel.RemoteDesktopManager.Properties.UIResources.mnuExportRDMConnection_MultiSelect, selectedCount);
				}
			}
			else
			{
				// With zero or one selected item, Open and Export use the plain labels. Delete and
				// Rename depend only on whether Source has a current group connection, not on the
				// state flags.
				mnuOpenConnection.Label = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuOpenConnection;
				mnuExportSelection.Label = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuExportRDMConnection;

				if (Source.CurrentGroupConnection != null)
				{
                    mnuDeleteConnection.Label = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuDeleteConnection_Group;
					mnuRenameConnection.Label = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuRenameConnection_Group;
				}
				else
				{
                    mnuDeleteConnection.Label = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuDeleteConnection;
					mnuRenameConnection.Label = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuRenameConnection;
				}
			}

			// The refactoring submenu gets the same state object. It is attached only if it
			// produced at least one child item, so an empty submenu never appears.
			var refactoringMenu = new RefactoringMenu(source, state);
			if (refactoringMenu.Children.Length > 0)
			{
				var mnuRefactoring = new MenuItem(Daldevel.RemoteDesktopManager.Properties.UIResources.mnuRefactoring) { Name = "mnuRefactoring", Submenu = refactoringMenu };
				mnuRefactoring.Show();
				Append(mnuRefactoring);
			}
		}

		/// <summary>
		/// builder.Autoconnect fills these from the objects of the same names in the UI definition.
		/// These five are kept as fields because their labels are rewritten after construction.
		/// </summary>
		[Builder.Object]
		readonly MenuItem mnuEditConnection;

		[Builder.Object]
		readonly MenuItem mnuOpenConnection;

		[Builder.Object]
		readonly MenuItem mnuDeleteConnection;

		[Builder.Object]
		readonly MenuItem mnuRenameConnection;

		[Builder.Object]
		readonly MenuItem mnuExportSelection;

		/// <summary>
		/// Holds one ActionButton per menu item. RefreshActionButtons walks this list to update
		/// every item from the current selection.
		/// </summary>
		readonly List<ActionButton> actionButtons = new List<ActionButton>();

		/// <summary>
		/// Wraps the native object named SessionMenu from the builder as this Menu.
		/// </summary>
		SessionMenu(IConnectionSource source, Builder builder) : base(builder.GetRawOwnedObject("SessionMenu"))
		{
			// Autoconnect must run first: it fills the [Builder.Object] fields that several
			// ActionButtons below wrap directly, and it binds the UI definition's signal handlers
			// to this object.
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			// Source is set before the buttons are refreshed, because RefreshActionButtons reads
			// it.
			Source = source;

			// The other items are looked up by ID and cast to MenuItem. Each pairing names the
			// ActionStateManager state that SetControlState applies to that item.
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuClose"), true) { ActionState = ActionStateManager.CloseSessionState });
			actionButtons.Add(new ActionButton(mnuOpenConnection, true) { ActionState = ActionStateManager.OpenSessionState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuView"), true) { ActionState = ActionStateManager.ViewState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuViewPassword"), true) { ActionState = ActionStateManager.ViewPasswordState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuViewOTP"), true) { ActionState = ActionStateManager.ViewOTPState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuClipboardOTP"), true) { ActionState = ActionStateManager.ClipboardOTPState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuClipboardUserNameAndPassword"), true) { ActionState = ActionStateManager.ClipboardUserNameAndPasswordState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("butNavigateToConnection"), true) { ActionState = ActionStateManager.NavigateToConnection });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuClipboardUserName"), true) { ActionState = ActionStateManager.ClipboardUserNameState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuClipboardPassword"), true) { ActionState = ActionStateManager.ClipboardPasswordState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuClipboardHost"), true) { ActionState = ActionStateManager.ClipboardHostState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuClipboardDomain"), true) { ActionState = ActionStateManager.ClipboardDomainState });
			// Custom open shares OpenSessionState with the main Open item but passes false as the
			// second argument. mnuAdd does the same below with AddEntryState.
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuCustomOpen"), false) { ActionState = ActionStateManager.OpenSessionState });

			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuOpenFullScreenConnection"), true) { ActionState = ActionStateManager.OpenFullscreenState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuOpenFromTemplate"), true) { ActionState = ActionStateManager.OpenFromTemplateState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuOpenEmbeddedConnection"), true) { ActionState = ActionStateManager.OpenEmbeddedState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuOpenFromCredentialEntry"), true) { ActionState = ActionStateManager.OpenFromCredentialEntry });
	
			actionButtons.Add(new ActionButton(mnuDeleteConnection, true) { ActionState = ActionStateManager.DeleteConnectionState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuCloneConnection"), true) { ActionState = ActionStateManager.CloneConnectionState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuAdd"), false) { ActionState = ActionStateManager.AddEntryState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuAddConnection"), true) { ActionState = ActionStateManager.AddConnectionState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuAddCredential"), true) { ActionState = ActionStateManager.AddCredentialState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuAddDocument"), true) { ActionState = ActionStateManager.AddDocumentEntryState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuAddDataEntry"), true) { ActionState = ActionStateManager.AddDataEntryState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuAddEntry"), true) { ActionState = ActionStateManager.AddEntryState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuAddGroup"), true) { ActionState = ActionStateManager.AddGroupState });
			actionButtons.Add(new ActionButton(mnuEditConnection, true) { ActionState = ActionStateManager.EditConnectionState });
			actionButtons.Add(new ActionButton(mnuRenameConnection, true) { ActionState = ActionStateManager.RenameConnectionState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuImportConnection"), true) { ActionState = ActionStateManager.ImportConnectionState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuImportRDP"), true) { ActionState = ActionStateManager.ImportRDPState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuExport"), true) { ActionState = ActionStateManager.ExportState });
			actionButtons.Add(new ActionButton(mnuExportSelection, true) { ActionState = ActionStateManager.ExportSelectionState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuExportRDP"), true) { ActionState = ActionStateManager.ExportRDPState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuExportSelectionXml"), true) { ActionState = ActionStateManager.ExportSelectionXmlState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuExportAll"), true) { ActionState = ActionStateManager.ExportAllConnectionsState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuExportAllXml"), true) { ActionState = ActionStateManager.ExportAllConnectionsXmlState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuOpenExternalConnection"), true) { ActionState = ActionStateManager.OpenExternalState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuExpandAll"), true) { ActionState = ActionStateManager.ExpandAllState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuCollapseAll"), true) { ActionState = ActionStateManager.CollapseAllState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuProperties"), true) { ActionState = ActionStateManager.PropertiesState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuFlagAsFavorite"), true) { ActionState = ActionStateManager.AddToLocalFavoritesState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuUnflagFavorite"), true) { ActionState = ActionStateManager.RemoveFromLocalFavoritesState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuCheckIn"), true) { ActionState = ActionStateManager.CheckInState });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuCheckOut"), true) { ActionState = ActionStateManager.CheckOutState });
			// Switching repository reuses the NavigateToConnection state that
			// butNavigateToConnection also uses, so both items follow the same rules.
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuSwitchConnectionRepository"), true) { ActionState = ActionStateManager.NavigateToConnection });
			actionButtons.Add(new ActionButton((MenuItem)builder.GetObject("mnuCreateGroupShortcut"), true) { ActionState = ActionStateManager.CreateGroupShortcutState });

			// Sets the initial state of every item from the selection at construction time.
			RefreshActionButtons();
		}

		IConnectionSource Source { get; }

		/// <summary>
		/// Builds a fresh ConnectionControlStates from Source on each call and hands that single
		/// snapshot to every button, so all items are judged against the same selection.
		/// </summary>
		void RefreshActionButtons()
		{
			ConnectionControlStates states = new ConnectionControlStates(Source);
			actionButtons.ForEach((button) => button.SetControlState(Source, states));
		}
	}
}
