using System.Collections.Generic;
using Client.Enums;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using ActionStateManager = Daldevel.RemoteDesktopManager.Managers.ActionStateManager;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Controls.Dashboard
{
    /// <summary>
    /// The buttons of a dashboard view, one per allowed action, shown and enabled from what is selected in the source.
    /// </summary>
    public class DashboardActionList : FlowBox
    {
        #region Variables
        private readonly List<ActionButton> actionButtons = new List<ActionButton>();
        #endregion

        #region Constructors
        public DashboardActionList(List<DashboardActionType> allowedActions)
        {
            this.SelectionMode = Gtk.SelectionMode.None;
            this.MaxChildrenPerLine = 2;
            this.Valign = Align.Start;

            foreach (DashboardActionType actionType in allowedActions ?? new List<DashboardActionType>())
            {
                var item = new DashboardActionItem(actionType, GetText(actionType));
                this.actionButtons.Add(new ActionButton(item) { ActionState = GetActionState(actionType) });
                this.Add(item);
            }

            this.ShowAll();
        }
        #endregion

        #region Properties
        public IConnectionSource Source { get; set; }
        #endregion

        #region Methods
        public void RefreshActionButtons()
        {
            IConnectionSource source = this.Source ?? UIManager.FrmMain?.TreeSource;

            if (source == null)
            {
                return;
            }

            var states = new ConnectionControlStates(source);

            foreach (ActionButton actionButton in this.actionButtons)
            {
                actionButton.SetControlState(source, states);
            }
        }

        private static ActionState GetActionState(DashboardActionType actionType)
        {
            switch (actionType)
            {
                case DashboardActionType.OPEN_SESSION:
                    return ActionStateManager.OpenSessionState;
                case DashboardActionType.CLOSE_SESSION:
                    return ActionStateManager.CloseSessionState;
                case DashboardActionType.VIEW:
                    return ActionStateManager.ViewState;
                case DashboardActionType.VIEW_PASSWORD:
                    return ActionStateManager.ViewPasswordState;
                case DashboardActionType.VIEW_OTP:
                    return ActionStateManager.ViewOTPState;
                case DashboardActionType.VIEW_DOCUMENT:
                    return ActionStateManager.ViewDocumentState;
                case DashboardActionType.UPDATE_DOCUMENT:
                    return ActionStateManager.UpdateDocumentState;
                case DashboardActionType.SAVE_DOCUMENT_AS:
                    return ActionStateManager.SaveDocumentAsState;
                case DashboardActionType.NAVIGATE_URL:
                    return ActionStateManager.DataEntryOpenUrlState;
                case DashboardActionType.CHECK_IN:
                    return ActionStateManager.CheckInState;
                case DashboardActionType.CHECK_OUT:
                    return ActionStateManager.CheckOutState;
                case DashboardActionType.REVOKE_TEMPORARY_ACCESS:
                    return ActionStateManager.RevokeTemporaryAccess;
                case DashboardActionType.COPY_USERNAME_PASSWORD:
                    return ActionStateManager.ClipboardUserNameAndPasswordState;
                case DashboardActionType.COPY_USERNAME:
                    return ActionStateManager.ClipboardUserNameState;
                case DashboardActionType.COPY_PASSWORD:
                    return ActionStateManager.ClipboardPasswordState;
                case DashboardActionType.COPY_OTP:
                    return ActionStateManager.ClipboardOTPState;
                case DashboardActionType.COPY_DOMAIN:
                    return ActionStateManager.ClipboardDomainState;
                case DashboardActionType.SELECT_ENTRY_IN_NAVIGATION_PANE:
                    return ActionStateManager.NavigateToConnection;
                case DashboardActionType.ADD_ENTRY:
                    return ActionStateManager.AddEntryState;
                case DashboardActionType.ADD_SESSION:
                    return ActionStateManager.AddConnectionState;
                case DashboardActionType.ADD_FOLDER:
                    return ActionStateManager.AddGroupState;
                case DashboardActionType.ADD_DATA_ENTRY:
                    return ActionStateManager.AddDataEntryState;
                case DashboardActionType.ADD_CREDENTIALS:
                    return ActionStateManager.AddCredentialState;
                case DashboardActionType.PROPERTIES:
                    return ActionStateManager.PropertiesState;
                case DashboardActionType.ADMIN_VAULT_SETTINGS:
                    return ActionStateManager.EditRootState;
                case DashboardActionType.ADMIN_SYSTEM_SETTINGS:
                    return ActionStateManager.DatabaseSettingsState;
                default:
                    return new ActionState();
            }
        }

        private static string GetText(DashboardActionType actionType)
        {
            switch (actionType)
            {
                case DashboardActionType.OPEN_SESSION:
                    return UIResources.mnuOpenConnection;
                case DashboardActionType.CLOSE_SESSION:
                    return UIResources.mnuCloseConnection;
                case DashboardActionType.VIEW:
                    return UIResources.mnuView;
                case DashboardActionType.VIEW_PASSWORD:
                    return UIResources.mnuViewPassword;
                case DashboardActionType.VIEW_OTP:
                    return UIResources.mnuViewOTP;
                case DashboardActionType.VIEW_DOCUMENT:
                    return UIResources.mnuViewDocument;
                case DashboardActionType.UPDATE_DOCUMENT:
                    return UIResources.mnuUpdateDocument;
                case DashboardActionType.SAVE_DOCUMENT_AS:
                    return UIResources.mnuSaveDocumentAs;
                case DashboardActionType.NAVIGATE_URL:
                    return UIResources.mnuNavigateUrl;
                case DashboardActionType.CHECK_IN:
                    return UIResources.mnuCheckIn;
                case DashboardActionType.CHECK_OUT:
                    return UIResources.mnuCheckOut;
                case DashboardActionType.REVOKE_TEMPORARY_ACCESS:
                    return UIResources.mnuRevokeTemporaryAccess;
                case DashboardActionType.COPY_USERNAME_PASSWORD:
                    return UIResources.mnuClipboardUserNameAndPassword;
                case DashboardActionType.COPY_USERNAME:
                    return UIResources.mnuClipboardUserName;
                case DashboardActionType.COPY_PASSWORD:
                    return UIResources.mnuClipboardPassword;
                case DashboardActionType.COPY_OTP:
                    return UIResources.mnuClipboardOTP;
                case DashboardActionType.COPY_DOMAIN:
                    return UIResources.mnuClipboardDomain;
                case DashboardActionType.SELECT_ENTRY_IN_NAVIGATION_PANE:
                    return UIResources.butNavigateToConnection;
                case DashboardActionType.ADD_ENTRY:
                    return UIResources.mnuAddEntry;
                case DashboardActionType.ADD_SESSION:
                    return UIResources.mnuAddConnection;
                case DashboardActionType.ADD_FOLDER:
                    return UIResources.mnuAddGroup;
                case DashboardActionType.ADD_DATA_ENTRY:
                    return UIResources.mnuAddDataEntry;
                case DashboardActionType.ADD_CREDENTIALS:
                    return UIResources.mnuAddCredential;
                case DashboardActionType.PROPERTIES:
                    return UIResources.mnuProperties;
                case DashboardActionType.ADMIN_VAULT_SETTINGS:
                    return UIResources.mnuVaultSettings;
                case DashboardActionType.ADMIN_SYSTEM_SETTINGS:
                    return UIResources.mnuSystemSettings;
                default:
                    return actionType.ToString();
            }
        }
        #endregion
    }
}
