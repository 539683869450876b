/*
 * Wraps one FlowBox tile that shows an icon, a name label and an optional tag label for a kind of
 * item that can be created. Each public constructor records one category value and sets ItemType
 * to match, leaving the other category properties null. The ItemTypeEnum constructor sets only
 * ItemType. All of them chain through the private constructors, which load the layout, bind the
 * labels and hide the tag. The other properties are plain data the caller fills in after
 * construction, except Name, Image, Tag and IsDeprecated, which write straight into the widgets.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Controls {
    public class ConnectionTypeEntry : Gtk.FlowBoxChild {
        #region Variables
        [Gtk.Builder.Object] private readonly Gtk.Image imgConnectionType = null;
        [Gtk.Builder.Object] private readonly Gtk.Label lblName = null;
        [Gtk.Builder.Object] private readonly Gtk.Label lblTag = null;

        /// <summary>
        /// Backing value for IsDeprecated. The tag label shows only the derived text, so the flag
        /// is kept here to be read back.
        /// </summary>
        private bool isDeprecated;
        #endregion

        #region Constructors
        public ConnectionTypeEntry(ConnectionCategory connectionCategory) : this() {
            ConnectionCategory = connectionCategory;
            ItemType = ItemTypeEnum.Connection;
        }

        public ConnectionTypeEntry(CredentialCategory credentialCategory) : this() {
            CredentialCategory = credentialCategory;
            ItemType = ItemTypeEnum.Credential;
        }

        public ConnectionTypeEntry(DataEntryCategory dataEntryCategory) : this() {
            DataEntryCategory = dataEntryCategory;
            ItemType = ItemTypeEnum.DataEntry;
        }

        public ConnectionTypeEntry(DocumentTypeCategory documentCategory) : this() {
            DocumentTypeCategory = documentCategory;
            ItemType = ItemTypeEnum.Document;
        }

        public ConnectionTypeEntry(GroupCategory groupCategory) : this() {
            GroupCategory = groupCategory;
            ItemType = ItemTypeEnum.Group;
        }

        public ConnectionTypeEntry(MacroScriptToolCategory macroScriptToolCategory) : this() {
            MacroScriptToolCategory = macroScriptToolCategory;
            ItemType = ItemTypeEnum.MacroScriptTool;
        }

        public ConnectionTypeEntry(VPNTypeCategory vpnCategory) : this() {
            VPNCategory = vpnCategory;
            ItemType = ItemTypeEnum.VPN;
        }

        /// <summary>
        /// Used when an entry is not tied to a category. Every category property stays null, and
        /// only ItemType tells the kinds apart.
        /// </summary>
        public ConnectionTypeEntry(ItemTypeEnum itemType) : this() {
            ItemType = itemType;
        }

        /// <summary>
        /// Each public constructor chains to this one, so every entry gets the same widget setup
        /// before its category is assigned.
        /// </summary>
        private ConnectionTypeEntry() : this(BuilderHelper.CreateBuilder(@"Views/Controls/ConnectionTypeEntry.cs")) { }
        /// <summary>
        /// Passes the builder's "MainView" object up as the native widget, then Autoconnect fills
        /// the [Gtk.Builder.Object] fields. Those fields are null until this runs, so nothing may
        /// touch the labels earlier.
        /// </summary>
        private ConnectionTypeEntry(Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainView")) {
            builder.Autoconnect(this);

            // Sets the tag to empty, which the Tag setter turns into a hidden label, so a new
            // entry shows no tag until one is given.
            Tag = string.Empty;
        }
        #endregion

        #region Gdk.Pixbuf
        /// <summary>
        /// Write-only: the pixbuf goes straight to the icon widget and is not kept by this class.
        /// </summary>
        public Gdk.Pixbuf Image { set => imgConnectionType.Pixbuf = value; }
        #endregion

        #region Daldevel.RemoteDesktopManager.Business.Connection
        public Connection Connection {
            get;
            set;
        }
        #endregion

        #region Daldevel.RemoteDesktopManager.ConnectionCategory
        public ConnectionCategory? ConnectionCategory {
            get;
        }
        #endregion

        #region Daldevel.RemoteDesktopManager.CredentialCategory
        public CredentialCategory? CredentialCategory {
            get;
        }
        #endregion

        #region Daldevel.RemoteDesktopManager.DataEntryCategory
        public DataEntryCategory? DataEntryCategory {
            get;
        }
        #endregion

        #region System.String
        public string DefaultTemplateId {
            get;
            set;
        }
        #endregion

        #region Daldevel.RemoteDesktopManager.DocumentTypeCategory
        public DocumentTypeCategory? DocumentTypeCategory {
            get;
        }
        #endregion

        #region Daldevel.RemoteDesktopManager.GroupCategory
        public GroupCategory? GroupCategory {
            get;
        }
        #endregion

        #region System.String
        /// <summary>
        /// Id is the visible name label text, so renaming an entry also changes its Id.
        /// </summary>
        public string Id => Name;
        #endregion

        #region System.Boolean
        public bool IsAddOn {
            get;
            set;
        }
        #endregion

        #region System.Boolean
        public bool IsDeprecated {
            get => isDeprecated;
            set {
                isDeprecated = value;
                // true shows the localized deprecated text in brackets. false passes null, which
                // Tag turns into an empty, hidden label.
                Tag = value ? "[" + UIResources.lblDeprecated + "]" : null;
            }
        }
        #endregion

        #region System.Boolean
        public bool IsExcludedFromFree {
            get;
            set;
        }
        #endregion

        #region System.Boolean
        public bool IsGeneral {
            get;
            set;
        }
        #endregion

        #region System.Boolean
        public bool IsMisc {
            get;
            set;
        }
        #endregion

        #region System.Boolean
        public bool IsSubTemplate {
            get;
            set;
        }
        #endregion

        #region Daldevel.RemoteDesktopManager.ItemTypeEnum
        public ItemTypeEnum ItemType {
            get;
        }
        #endregion

        #region System.String[]
        public string[] Keywords {
            get;
            set;
        }
        #endregion

        #region Daldevel.RemoteDesktopManager.MacroScriptToolCategory?
        public MacroScriptToolCategory? MacroScriptToolCategory {
            get;
        }
        #endregion

        #region System.String
        public string Name {
            // Name has no field of its own; it reads and writes the label text.
            get => lblName.Text;
            set => lblName.Text = value;
        }
        #endregion

        #region System.String
        public string Tag {
            // Write-only. A null value becomes empty, and the label is shown only when its text is
            // not empty: for example, "" hides it and "[x]" shows it.
            set {
                lblTag.Text = value ?? string.Empty;
                lblTag.Visible = lblTag.Text != string.Empty;
            }
        }
        #endregion

        #region Daldevel.RemoteDesktopManager.Business.ConnectionSubTemplateDescriptor
        public ConnectionSubTemplateDescriptor SubTemplateDescriptor {
            get;
            set;
        }
        #endregion

        #region System.String
        public string SubTemplateId {
            get;
            set;
        }
        #endregion

        #region System.String
        public string Suffix {
            get;
            set;
        }
        #endregion

        #region Daldevel.RemoteDesktopManager.VPNTypeCategory
        public VPNTypeCategory? VPNCategory {
            get;
        }
        #endregion
    }
}
