/*
 * Runs a modal GTK dialog that edits one Connection through a list of setting pages. Each page is
 * added both as a named child of a Gtk.Stack and as an (icon, title) row in a list store shown by
 * a tree view. Selecting a row makes the stack show the child whose name equals that row's title.
 * The constructor builds the pages in a fixed order, choosing them from the connection's type and
 * the data source's capabilities, and then places a type selector in a frame. Pages implementing
 * IOptionChangeAware receive option changes that sibling pages report through DispatchSignal.
 * Saving runs every ISettingPage in stack order and accepts the dialog only if no step fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Connections;
using Client.Windows.Select;

namespace Client.Windows.ConnectionSettings
{
    /// <summary>
    /// Base class for the connection settings dialogs. It also acts as the option-change dispatcher
    /// for its own pages, and subclasses supply the general page, the type list and the type
    /// selector through virtual methods.
    /// </summary>
    public class BaseConnectionSettingsWindow : BaseModalDialog, IOptionChangeDispatcher
    {
        /// <summary>
        /// settingsStore holds the page icon in column 0 and the page title in column 1, in the
        /// order AddPage passes them. GetSettingPage reads this column and uses the title as the
        /// stack child name.
        /// </summary>
        private const int COLUMN_SETTING_CATEGORY_NAME = 1;

#pragma warning disable CS0169 // Never used warnings are raise because they are use by the builder.
        /// <summary>
        /// These fields are filled by builder.Autoconnect in the private constructor. They are null
        /// until that call, so nothing may touch them earlier.
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Button butChangeType;
        [Gtk.Builder.Object] private readonly Gtk.Stack settingsStack;
        [Gtk.Builder.Object] private readonly Gtk.TreeView tvSettings;
        [Gtk.Builder.Object] private readonly Gtk.ListStore settingsStore;
        [Gtk.Builder.Object] private readonly Gtk.Frame frmChangeType;
#pragma warning restore CS0169

        /// <summary>
        /// The type-specific page produced by the settings view factory. It can be null when the
        /// factory returns nothing, and it is replaced when the type changes. It is also handed to
        /// the type selector as FrameUserControl and moved into the notebook by GetEmbeddedForm.
        /// </summary>
        protected Gtk.Widget customizedView;
        /// <summary>
        /// The widget currently shown inside frmChangeType. It is rebuilt on every type change, and
        /// DisableChangeTypes forwards its value to it.
        /// </summary>
        protected ITypeDescriptorSelection typeSelectionView;
        private bool disableTypeChange;

        #region Constructors

        /// <summary>
        /// Chains to the private constructor with a fresh builder. SignalDispatcherReady runs only
        /// after that body has finished, so every page already exists when the dispatcher is
        /// reported ready.
        /// </summary>
        protected BaseConnectionSettingsWindow(Connection connection, IConnectionTypeDescriptor typeDescriptor, ConnectionEditMode connectionEditMode, bool isNew, bool showGeneral = true, bool canChangeType = false) : this(connection, typeDescriptor, connectionEditMode, isNew, showGeneral, canChangeType, BuilderHelper.CreateBuilder())
        {
            OptionChangeManager.SignalDispatcherReady(this);
        }

        /// <summary>
        /// The base dialog wraps the "SettingsWindow" object taken from the builder, so that object
        /// must exist in the UI definition before anything else here runs.
        /// </summary>
        private BaseConnectionSettingsWindow(Connection connection, IConnectionTypeDescriptor typeDescriptor, ConnectionEditMode connectionEditMode, bool isNew, bool showGeneral, bool canChangeType, Gtk.Builder builder) : base(builder.GetRawOwnedObject("SettingsWindow"))
        {
            // Connection is assigned first because the page conditions below and the views they
            // create all read it.
            Connection = connection;

            // Binds the builder objects to the fields above. Every later use of the stack, store,
            // tree view, button or frame depends on this call.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Registration happens before any page is created, and Destroy undoes it. The
            // protected constructor reports readiness only after the whole setup is complete.
            OptionChangeManager.RegisterDispatcher(this);

            Title = connection.Name;
            // Descriptor must be set before AddCustomView, because the factory and the page title
            // both come from it.
            Descriptor = typeDescriptor;
            ConnectionEditMode = connectionEditMode;

            IsNew = isNew;
            butChangeType.Visible = canChangeType;

            // The General page is added first, but only when requested and when a subclass returns
            // a widget. The base GetGeneralSettings returns null, so the base class alone never
            // adds one.
            if (showGeneral)
            {
                var widget = GetGeneralSettings();

                if (widget != null)
                {
                    AddPage(widget, UIResources.lblGeneral, ImageResources
                        .GetSvgSmallImage(SvgNames.General, ImagePaletteType.GrayScale).ToPixbuf());
                }
            }

            // The type-specific page comes next. Page order is therefore General, then the custom
            // page, then the standard pages below.
            AddCustomView();

            // Standard pages are added only when the type cannot be changed. With canChangeType
            // set, the dialog holds at most the General and custom pages plus the type selector.
            if (!canChangeType)
            {
                // A MultiRdpGateway connection gets only the root user interface page here. Every
                // other type gets the description, user interface and custom fields pages.
                if (Connection.ConnectionType != ConnectionType.MultiRdpGateway)
                {
                    AddPage(new ConnectionMoreInformationSettingsView(connection), UIResources.gbDescription, ImageResources
                        .GetSvgSmallImage(SvgNames.Description, ImagePaletteType.GrayScale).ToPixbuf());

                    AddPage(new ConnectionUserInterfaceSettingsView(connection), UIResources.gbUserInterface, ImageResources
                        .GetSvgSmallImage(SvgNames.UserInterface, ImagePaletteType.GrayScale).ToPixbuf());

                    AddPage(new ConnectionCustomFieldsSettingsView(connection), UIResources.gbCustomFields, ImageResources
                        .GetSvgSmallImage(SvgNames.CustomField, ImagePaletteType.GrayScale).ToPixbuf());
                }
                else
                {
                    AddPage(new ConnectionRootUserInterfaceSettingsView(connection), UIResources.gbUserInterface, ImageResources
                        .GetSvgSmallImage(SvgNames.UserInterface, ImagePaletteType.GrayScale).ToPixbuf());
                }

                if (Connection.ConnectionType != ConnectionType.MultiRdpGateway)
                {
                    AddPage(new ConnectionVPNSettingsView(connection), UIResources.gbVPNTunnelGateway, ImageResources
                        .GetSvgSmallImage(SvgNames.VPN, ImagePaletteType.GrayScale).ToPixbuf());
                }

                // The permissions page needs a data source with security support and no current
                // private connection. It is also limited to top-level connections, excluding child
                // connections and the in-memory file data source type.
                if (DataSourceManager.DataSource.IsSecuritySupported && !PrivateConnectionManager.IsCurrent
                    && Connection != null && !Connection.IsChild && ConnectionManager.DataSource.DataSourceType != DataSourceType.FromMemoryFileDataSource)
                {
                    AddPage(new ConnectionPermissionsSettingsView(connection), UIResources.gbPermissions, ImageResources
                        .GetSvgSmallImage(SvgNames.SecurityPermissions, ImagePaletteType.GrayScale).ToPixbuf());
                }

                // Password management is offered for session, credential, data entry and group
                // types, but not for playlist or sync types.
                if (ConnectionDefinitionManager.IsSessionType(Connection) || ConnectionDefinitionManager.IsCredentialType(Connection) || ConnectionDefinitionManager.IsDataEntryType(Connection) || ConnectionDefinitionManager.IsGroupType(Connection))
                {
                    if (!ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsSyncType(Connection))
                    {
                        AddPage(new ConnectionPasswordManagementSettingsView(connection), UIResources.gbPasswordManagement, ImageResources
                            .GetSvgSmallImage(SvgNames.PasswordManagement, ImagePaletteType.GrayScale).ToPixbuf());
                    }
                }

                // Security settings appear for every type except MultiRdpGateway. A gateway gets
                // them only when the connection data source supports security.
                if (Connection.ConnectionType != ConnectionType.MultiRdpGateway || ConnectionManager.DataSource.IsSecuritySupported)
                {
                    AddPage(new ConnectionSecuritySettingsView(connection), UIResources.gbSecuritySettings, ImageResources
                        .GetSvgSmallImage(SvgNames.SecuritySettings, ImagePaletteType.GrayScale).ToPixbuf());
                }

                // Session recording is considered for session types whose type and subtype support
                // recording, for gateways and for groups. The page is added only if the data
                // source itself supports recording.
                if ((ConnectionDefinitionManager.IsSessionType(Connection) && ConnectionTypeManager.SupportSessionRecording(Connection.ConnectionType, Connection.ConnectionSubType)) || Connection.ConnectionType == ConnectionType.MultiRdpGateway
                    || ConnectionDefinitionManager.IsGroupType(Connection))
                {
                    if (SessionRecordingManager.IsSupported(DataSourceManager.DataSource))
                    {
                        AddPage(new ConnectionSessionRecordingSettingsView(connection), UIResources.gbSessionRecording, ImageResources
                           .GetSvgSmallImage(SvgNames.SessionRecording, ImagePaletteType.GrayScale).ToPixbuf());
                    }
                }

                // A gateway gets the root settings page. Other types get the asset page and, for
                // non-playlist, non-sync session or data entry types, the events page.
                if (Connection.ConnectionType == ConnectionType.MultiRdpGateway)
                {
                    AddPage(new ConnectionRootSettingsView(connection), UIResources.gbSettings, ImageResources
                        .GetSvgSmallImage(SvgNames.Options, ImagePaletteType.GrayScale).ToPixbuf());
                }
                else
                {
                    AddPage(new Views.Connections.AssetSettings.ConnectionAssetSettingsView(connection), UIResources.gbAsset, ImageResources
                        .GetSvgSmallImage(SvgNames.Asset, ImagePaletteType.GrayScale).ToPixbuf());

                    if (ConnectionDefinitionManager.IsSessionType(Connection) || ConnectionDefinitionManager.IsDataEntryType(Connection))
                    {
                        if (!ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsSyncType(Connection))
                        {
                            AddPage(new Views.Connections.EventsSettings.ConnectionEventsSettingsView(connection), UIResources.gbEvents, ImageResources
                                .GetSvgSmallImage(SvgNames.Events, ImagePaletteType.GrayScale).ToPixbuf());
                        }
                    }
                }

                // The one-time password page uses the same type filter as password management,
                // except that credential types are not included.
                if (ConnectionDefinitionManager.IsSessionType(Connection) || ConnectionDefinitionManager.IsDataEntryType(Connection) || ConnectionDefinitionManager.IsGroupType(Connection))
                {
                    if (!ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsSyncType(Connection))
                    {
                        AddPage(new ConnectionOTPSettingsView(connection), UIResources.gbOTP, ImageResources
                            .GetSvgSmallImage(SvgNames.OTP, ImagePaletteType.GrayScale).ToPixbuf());
                    }
                }

                // Sub-connections need the feature to be supported and the Default edit mode.
                // Playlists, sync types and gateways are excluded.
                if (ConnectionDefinitionManager.IsSessionType(Connection) || ConnectionDefinitionManager.IsContactType(Connection) || ConnectionDefinitionManager.IsDataEntryType(Connection))
                {
                    //Playlist don't support subconnection
                    //Check if subconnections are supported
                    if (SubConnectionManager.IsSupported && ConnectionEditMode == ConnectionEditMode.Default && !ConnectionDefinitionManager.IsPlaylistType(Connection)
                        && !ConnectionDefinitionManager.IsSyncType(Connection) && Connection.ConnectionType != ConnectionType.MultiRdpGateway)
                    {
                        AddPage(new ConnectionSubConnectionsSettingsView(connection), UIResources.gbSubConnections, ImageResources
                            .GetSvgSmallImage(SvgNames.SubConnection, ImagePaletteType.GrayScale).ToPixbuf());
                    }
                }

                // Only one log page is added. Data entry is tested first, so a connection that is
                // both a data entry and a session type gets the data entry log view. A VPN session
                // type gets the VPN log view, and any other session or credential type gets the
                // session log view.
                if (ConnectionDefinitionManager.IsSessionType(Connection) || ConnectionDefinitionManager.IsDataEntryType(Connection) || ConnectionDefinitionManager.IsCredentialType(Connection))
                {
                    if (ConnectionManager.DataSource.Log.IsSupported && Connection != null)
                    {
                        // Logs for private connections are shown only when the data source
                        // settings include private vault logs.
                        if (!Connection.IsPrivate || ConnectionManager.DataSourceSettings.IncludePrivateVaultLogs)
                        {
                            if (!ConnectionDefinitionManager.IsPlaylistType(Connection) && !ConnectionDefinitionManager.IsSyncType(Connection) && Connection.ConnectionType != ConnectionType.MultiRdpGateway)
                            {
                                if (ConnectionDefinitionManager.IsDataEntryType(connection))
                                {
                                    AddPage(new ConnectionDataEntryLogSettingsView(connection), UIResources.gbLogs, ImageResources
                                        .GetSvgSmallImage(SvgNames.Log, ImagePaletteType.GrayScale).ToPixbuf());
                                }
                                else if (ConnectionDefinitionManager.IsSessionType(connection) || ConnectionDefinitionManager.IsCredentialType(connection))
                                {
                                    if (connection.ConnectionType == ConnectionType.VPN)
                                    {
                                        AddPage(new ConnectionVPNLogSettingsView(connection), UIResources.gbLogs, ImageResources
                                            .GetSvgSmallImage(SvgNames.Log, ImagePaletteType.GrayScale).ToPixbuf());
                                    }
                                    else
                                    {
                                        AddPage(new ConnectionSessionLogSettingsView(connection), UIResources.gbLogs, ImageResources
                                            .GetSvgSmallImage(SvgNames.Log, ImagePaletteType.GrayScale).ToPixbuf());
                                    }
                                }
                            }
                        }
                    }
                }

                // The advanced page is added for every type except MultiRdpGateway.
                if (Connection.ConnectionType != ConnectionType.MultiRdpGateway)
                {
                    AddPage(new ConnectionAdvancedSettingsView(connection), UIResources.gbAdvanced, ImageResources
                        .GetSvgSmallImage(SvgNames.Advanced, ImagePaletteType.GrayScale).ToPixbuf());
                }

                // Home page and Wake-on-LAN are limited to plain session types: not playlist, not
                // sync, not gateway.
                if (ConnectionDefinitionManager.IsSessionType(Connection) && !ConnectionDefinitionManager.IsPlaylistType(Connection)&& !ConnectionDefinitionManager.IsSyncType(Connection) && Connection.ConnectionType != ConnectionType.MultiRdpGateway)
                {
                    AddPage(new ConnectionHomePageSettingsView(connection), UIResources.gbHomePage, ImageResources
                        .GetSvgSmallImage(SvgNames.Home, ImagePaletteType.GrayScale).ToPixbuf());
                    
                    AddPage(new ConnectionWakeOnLanSettingsView(connection), UIResources.gbWakeOnLAN, ImageResources
                        .GetSvgSmallImage(SvgNames.WakeOnLan, ImagePaletteType.GrayScale).ToPixbuf());
                }
            }

            // Add Type Selection form
            typeSelectionView = GetTypeSelectionForm(typeDescriptor);
            // The selector is built after AddCustomView so that its FrameUserControl points at the
            // current custom page. The frame then holds the selector for the life of the dialog or
            // until the type changes.
            frmChangeType.Add(typeSelectionView as Gtk.Widget);
            // Selects the first store row so the dialog opens on the first page added: General
            // when present, otherwise the custom page.
            SelectFirstPage();
        }

        #endregion

        #region Properties

        public bool IsReady { get; set; }
        public bool IsViewMode => ConnectionEditMode == ConnectionEditMode.View;
        /// <summary>
        /// Passed to the type selector when it is built. Subclasses override it to lock the type.
        /// </summary>
        public virtual bool AllowChangeType => true;

        /// <summary>
        /// The value is stored, then pushed to the selector if it is one of the two known selection
        /// view classes. Any other ITypeDescriptorSelection receives nothing.
        /// </summary>
        public virtual bool DisableChangeTypes
        {
            get => disableTypeChange;
            set
            {
                disableTypeChange = value;

                if (typeSelectionView is ConnectionTypeSelectionView descriptorSelectionView)
                {
                    descriptorSelectionView.DisableChangeTypes = value;
                }

                if (typeSelectionView is TypeDescriptorSelectionView descriptorSelection)
                {
                    descriptorSelection.DisableChangeTypes = value;
                }
            }
        }

        public bool AllowMultiEntryList { get; set; }

        protected Connection Connection { get; }
        protected IConnectionTypeDescriptor Descriptor { get; set; }
        protected ConnectionEditMode ConnectionEditMode { get; set; }
        protected bool IsNew { get; }
        /// <summary>
        /// Builds a new array on every access, containing only the stack children that derive from
        /// BaseConnectionSettingsView, in stack order.
        /// </summary>
        protected BaseConnectionSettingsView[] SettingsViewList => settingsStack.Children.OfType<BaseConnectionSettingsView>().ToArray();

        #endregion

        /// <summary>
        /// The window stops receiving dispatch work once it is destroyed, pairing with the
        /// registration done in the constructor.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            OptionChangeManager.UnregisterDispatcher(this);
        }

        /// <summary>
        /// Forwards an option change to every stack page except the one that raised it. For
        /// example, a change reported by the General page reaches every other page implementing
        /// IOptionChangeAware, and pages without that interface are skipped. Pages outside the
        /// stack, such as those moved by GetEmbeddedForm, are not reached.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            foreach (var child in settingsStack.Children)
            {
                if (child != sender)
                {
                    var signalReceiver = child as IOptionChangeAware;
                    signalReceiver?.OptionChanged(optionName, option);
                }
            }
        }

        /// <summary>
        /// Used in the embedded sub connection
        /// </summary>
        public Gtk.Notebook GetEmbeddedForm()
        {
            // Builds a read-only notebook for embedding. The custom page is moved out of the
            // stack, and fresh description and asset views are created. customizedView must be
            // non-null here.
            var notebook = new Gtk.Notebook();
            // NoShowAll keeps a later ShowAll on the parent from forcing these pages visible.
            customizedView.NoShowAll = true;
            // A GTK widget can have only one parent, so the custom page leaves the stack before it
            // is appended to the notebook. Its row in the store is left in place.
            settingsStack.Remove(customizedView);
            notebook.AppendPage(customizedView, new Gtk.Label(Descriptor.Name));
            notebook.AppendPage(new ConnectionMoreInformationSettingsView(Connection) { NoShowAll = true }, new Gtk.Label(UIResources.gbDescription));
            notebook.AppendPage(new Views.Connections.AssetSettings.ConnectionAssetSettingsView(Connection) { NoShowAll = true }, new Gtk.Label(UIResources.gbAsset));

            // Every notebook tab that derives from BaseConnectionSettingsView is switched to
            // view-only mode; any other tab is left editable.
            foreach (var tabPage in notebook.Children)
            {
                if (tabPage is BaseConnectionSettingsView settingView)
                {
                    settingView.SetViewOnly();
                }
            }

            return notebook;
        }

        /// <summary>
        /// Returning null means no General page is added.
        /// </summary>
        protected virtual Gtk.Widget GetGeneralSettings()
        {
            return null;
        }

        /// <summary>
        /// Builds the default selector from the descriptor's large image and name, the list from
        /// GetDescriptors, and the connection's SubMode. customizedView becomes the selector's
        /// FrameUserControl, so it must already be set.
        /// </summary>
        protected virtual ITypeDescriptorSelection GetTypeSelectionForm(IConnectionTypeDescriptor typeDescriptor)
        {
            var descriptors = GetDescriptors();

            var selectForm = new TypeDescriptorSelectionView()
            {
                Image = typeDescriptor.GetLargeImage(),
                Text = typeDescriptor.Name,
                TypeDescriptor = typeDescriptor,
                FrameUserControl = customizedView,
                AllowChangeType = AllowChangeType
            };

            selectForm.LoadDescriptors(descriptors);
            selectForm.SubMode = Connection.SubMode;
            return selectForm;
        }

        /// <summary>
        /// The base class offers no alternative types, so the default selector lists an empty set
        /// unless a subclass overrides this.
        /// </summary>
        protected virtual IConnectionTypeDescriptor[] GetDescriptors()
        {
            var list = new ConnectionTypeDescriptor[0];
            return list;
        }

        /// <summary>
        /// Pages are processed in stack order and processing stops at the first failure. Pages
        /// before the failing one have already run Save, and nothing here reverts them. When
        /// anything fails, the dialog stays open.
        /// </summary>
        protected virtual void Save()
        {
            var error = false;

            foreach (var control in settingsStack.Children)
            {
                // test with generic interface since we need to do the permission checking.
                if (control is ISettingPage)
                {
                    // For a general page, the group move or add permission check runs before that
                    // page's own Save, so a refused group stops saving before the page writes
                    // anything.
                    if (control is IGeneralSettingsView view && !CanSaveInGroup(view.CurrentGroup, view.OldGroup))
                    {
                        error = true;
                        break;
                    }

                    if (!((ISettingPage)control).Save())
                    {
                        error = true;
                        break;
                    }
                }
            }

            // The forbidden-password check runs on Connection only after every page has saved
            // successfully.
            if (!error && DataSourceManager.IsForbiddenPassword(Connection))
            {
                UIManager.ShowErrorMessage(MsgResources.ThisPasswordIsForbiddenPleaseChooseADifferentPassword);
                error = true;
            }

            if (!error)
            {
                // The Accept response lets the caller see a successful save. Cancel only hides and
                // never sends it.
                Respond(Gtk.ResponseType.Accept);
                Hide();
            }
        }

        /// <summary>
        /// Drops any previous custom page from the stack, then asks the factory for a page matching
        /// the current Descriptor. Store rows are not touched here; OnChangeType clears them first.
        /// </summary>
        private void AddCustomView()
        {
            if (customizedView != null)
            {
                settingsStack.Remove(customizedView);
            }

            customizedView = SettingsViewFactories.SettingsView.Create(Descriptor, Connection);

            if (customizedView != null)
            {
                AddPage(customizedView, Descriptor.Name, ImageResources
                    .GetSvgSmallImage(Descriptor.SvgName, ImagePaletteType.GrayScale).ToPixbuf());
            }
        }

        /// <summary>
        /// The same title string becomes the stack child name and the store row text. This match is
        /// what lets a row selection find its page, and rows appear in the order pages are added.
        /// </summary>
        private void AddPage(Gtk.Widget view, string title, Gdk.Pixbuf image)
        {
            settingsStack.AddNamed(view, title);
            settingsStore.AppendValues(image, title);
        }

        private void ClearStore()
        {
            settingsStore.Clear();
        }

        /// <summary>
        /// Checks only run in Default edit mode without a current private connection; otherwise the
        /// group is accepted. A semicolon in either value switches to the multi-group check. For
        /// example, for a new connection saved in group "A", HasGroupChanged is true because the
        /// connection is new, the move check is skipped, and the result comes from
        /// SecurityManager.CanAddInGroup("A").
        /// </summary>
        private bool CanSaveInGroup(string group, string oldGroup)
        {
            if (ConnectionEditMode != ConnectionEditMode.Default || PrivateConnectionManager.IsCurrent)
            {
                return true;
            }

            if ((group != null && group.Contains(";")) || (oldGroup != null && oldGroup.Contains(";")))
            {
                return CanSaveInGroupWithShortcuts(group, oldGroup);
            }

            // When departments are in use, an empty group (the root) is refused outright. Moving
            // to a group that crosses departments is also refused.
            if (ConnectionManager.DataSource.Filters.HasDepartments)
            {
                if (string.IsNullOrEmpty(group))
                {
                    UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot, null);
                    return false;
                }

                if (HasGroupChanged(group, oldGroup))
                {
                    if (GroupConnectionTypeManager.IsCrossDepartment(group))
                    {
                        UIManager.ShowAccessDenied(new CanSaveResult(SaveMode.Edit, CanSaveResult.ValidationError.AcesssDepartmentPermissionRestriction));
                        return false;
                    }
                }
            }

            var saveMode = IsNew ? SaveMode.Add : SaveMode.Edit;

            // An existing connection kept in the same group needs no further rights.
            if (!IsNew && !HasGroupChanged(group, oldGroup))
            {
                return true;
            }

            // Only an existing connection whose group changed counts as a move, and a move
            // requires the CanMove right.
            if (HasGroupChanged(group, oldGroup) && !IsNew)
            {
                if (SecurityManager.CanMove == false)
                {
                    UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove, null);
                    return false;
                }
            }

            // An empty group means the root, which is allowed only when adding to the root is
            // permitted.
            if (string.IsNullOrEmpty(group))
            {
                if (RootConnectionManager.CanAddInRoot)
                {
                    return true;
                }

                UIManager.ShowAccessDenied(new CanSaveResult(saveMode, CanSaveResult.ValidationError.AccessToThisGroupRefused));
                return false;
            }

            var result = SecurityManager.CanAddInGroup(group);

            if (result.Result)
            {
                return true;
            }

            UIManager.ShowAccessDenied(result);

            return false;
        }

        /// <summary>
        /// Splits both values on ";" with empty entries kept, so "A;" yields "A" and an empty entry
        /// treated as the root. For example, going from "A;B" to "B;C" checks edit rights on A,
        /// which is being left. For C, which is being added, it checks department rules, move
        /// rights and add rights, plus edit rights when the connection already exists. B is not
        /// checked.
        /// </summary>
        private bool CanSaveInGroupWithShortcuts(string groups, string oldGroup)
        {
            if (ConnectionEditMode != ConnectionEditMode.Default || PrivateConnectionManager.IsCurrent)
            {
                return true;
            }
            
            if (!IsNew && !HasGroupChanged(groups, oldGroup))
            {
                return true;
            }
            
            string[] newList = groups.Split(new[] { ";" }, StringSplitOptions.None); ;
            string[] oldList = oldGroup.Split(new[] { ";" }, StringSplitOptions.None);

            // Every group the connection leaves needs edit rights there. The first refusal shows
            // its message and stops.
            foreach (var group in oldList)
            {
                if (!newList.Contains(group))
                {
                    var can = SecurityManager.CanEditInGroup(group);

                    if (!can.Result)
                    {
                        UIManager.ShowAccessDenied(can);
                        return false;
                    }
                }
            }

            foreach (var group in newList)
            {
                if (!oldList.Contains(group))
                {
                    if (ConnectionManager.DataSource.Filters.HasDepartments)
                    {
                        if (string.IsNullOrEmpty(group))
                        {
                            UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot, null);
                            return false;
                        }

                        if (GroupConnectionTypeManager.IsCrossDepartment(group))
                        {
                            UIManager.ShowAccessDenied(new CanSaveResult(SaveMode.Edit, CanSaveResult.ValidationError.AcesssDepartmentPermissionRestriction));
                            return false;
                        }
                    }

                    // Each newly added group is checked against the same rules CanSaveInGroup
                    // applies to a single group.
                    var saveMode = IsNew ? SaveMode.Add : SaveMode.Edit;

                    if (!IsNew)
                    {
                        if (SecurityManager.CanMove == false)
                        {
                            UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove, null);
                            return false;
                        }
                    }

                    if (string.IsNullOrEmpty(group))
                    {
                        if (!RootConnectionManager.CanAddInRoot)
                        {
                            UIManager.ShowAccessDenied(new CanSaveResult(saveMode, CanSaveResult.ValidationError.AccessToThisGroupRefused));
                            return false;
                        }
                    }
                    else
                    {
                        // A new connection needs only add rights in the group. An existing
                        // connection needs add rights and then edit rights, and a refusal of
                        // either one stops the check.
                        CanSaveResult CanSave;

                        if (saveMode == SaveMode.Add)
                        {
                            CanSave = SecurityManager.CanAddInGroup(group);
                        }
                        else
                        {
                            CanSave = SecurityManager.CanAddInGroup(group);

                            if (!CanSave.Result)
                            {
                                UIManager.ShowAccessDenied(CanSave);
                                return false;
                            }

                            CanSave = SecurityManager.CanEditInGroup(group);
                        }
                        if (!CanSave.Result)
                        {
                            UIManager.ShowAccessDenied(CanSave);
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the title of the selected row, which is also the stack child name, or an empty
        /// string when no row is selected.
        /// </summary>
        private string GetSettingPage()
        {
            if (tvSettings.Selection.GetSelected(out var model, out var iter))
            {
                return (string)model.GetValue(iter, COLUMN_SETTING_CATEGORY_NAME);
            }

            return string.Empty;
        }

        /// <summary>
        /// A new connection always counts as changed. Otherwise the comparison is a plain string
        /// equality, so "A;B" and "B;A" count as different.
        /// </summary>
        private bool HasGroupChanged(string group, string oldGroup)
        {
            return (IsNew || group != oldGroup);
        }

        /// <summary>
        /// Does nothing when the store has no rows.
        /// </summary>
        private void SelectFirstPage()
        {
            if (settingsStore.GetIterFirst(out var itr))
            {
                tvSettings.Selection.SelectIter(itr);
            }
        }

        /// <summary>
        /// Opens the type picker while this window stays open. On Ok, it swaps the descriptor,
        /// clears every row, rebuilds the custom page and replaces the selector in the frame. After
        /// ClearStore, only the new custom page gets a row again.
        /// </summary>
        private void OnChangeType(object sender, EventArgs args)
        {
            // To change connection's type we don't close settings window
            var selectionType = new TypeDescriptorSelectionWindow(Connection.ConnectionType, Descriptor);

            try
            {
                if (selectionType.Run() == (int)Gtk.ResponseType.Ok)
                {
                    Descriptor = selectionType.SelectedDescriptor;
                    ClearStore();
                    AddCustomView();
                    // The old selector has to leave the frame before the new one is added, because
                    // a GTK frame holds a single child.
                    frmChangeType.Remove(frmChangeType.Child);
                    typeSelectionView = GetTypeSelectionForm(Descriptor);
                    frmChangeType.Add(typeSelectionView as Gtk.Widget);
                }
            }
            finally
            {
                // The picker is destroyed and the first row reselected whether the type changed,
                // was cancelled or threw an error.
                selectionType.Destroy();
                SelectFirstPage();
            }
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            // Shows the page named by the selected row with no transition animation.
            settingsStack.SetVisibleChildFull(GetSettingPage(), Gtk.StackTransitionType.None);
        }

        private void OnSave(object sender, EventArgs args)
        {
            Save();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            // Hides without sending Accept, so the caller can tell a cancel from a successful
            // save.
            Hide();
        }
    }
}
