using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An entry of a data source: a session, credentials, a document, a contact, a data entry or a group.
    /// Groups are kept in <see cref="Group"/> as paths separated by '\'; several groups by ';'.
    /// </summary>
    [Serializable]
    public partial class Connection
    {
        #region Constants
        private static readonly HashSet<Guid> StaticCredentialIDs = new HashSet<Guid> { new Guid("56EDBCA3-E76A-457B-8F6A-6B78F3D084CE") };
        #endregion

        #region Properties
        public DisplayMonitor DisplayMonitor { get; set; }

        public EmbeddedDataInfo EmbeddedDataInfo { get; set; }

        public bool Encrypt { get; set; }

        public Guid ID { get; set; } = Guid.NewGuid();

        public string Name { get; set; } = string.Empty;

        public string Group { get; set; } = string.Empty;

        public string Host { get; set; }

        public string Description { get; set; }

        public string Domain { get; set; }

        public ConnectionType ConnectionType { get; set; }

        public string ConnectionSubType { get; set; }

        public ActiveDirectoryConsoleConnection ActiveDirectoryConsole { get; set; } = new ActiveDirectoryConsoleConnection();

        public bool AllowPasswordVariable { get; set; }

        public string CommandLine { get; set; }

        public ConnectionEvents Events { get; set; } = new ConnectionEvents();

        [XmlIgnore]
        public Daldevel.Drawing.Image Image { get; set; }

        public string ImageName { get; set; }

        public bool IsTemplate { get; set; }

        [XmlIgnore]
        public Daldevel.Drawing.Image LargeImage => Kernel.ImageService.GetLargeImage(this);

        public Daldevel.Drawing.Image SmallImage => Kernel.ImageService.GetSmallImage(this);

        [XmlIgnore]
        public string NameFormatted => this.Name;

        public string PasswordAgoLabel { get; set; }

        public string PrivateKeySearchString { get; set; }

        public string RepositoryID { get; set; }

        public bool SharedTemplate { get; set; }

        public bool IsPrivate { get; set; }

        public string CredentialConnectionID { get; set; }

        public string PrivateKeyConnectionID { get; set; }

        public string PersonalConnectionID { get; set; }

        public CredentialsConnection Credentials { get; set; } = new CredentialsConnection();

        public SolroTiarkDashboardConnection SolroTiarkDashboard { get; set; } = new SolroTiarkDashboardConnection();

        public int SubMode { get; set; }

        public VPNConnection VPN { get; set; } = new VPNConnection();

        public ConnectionTools Tools { get; set; } = new ConnectionTools();

        public string CredentialDynamicValue { get; set; }

        public FtpConnection Ftp { get; set; } = new FtpConnection();

        public PuttyConnection Putty { get; set; } = new PuttyConnection();

        public RDPConnection RDP { get; set; } = new RDPConnection();

        public ScpConnection Scp { get; set; } = new ScpConnection();

        public WebDavConnection WebDav { get; set; } = new WebDavConnection();

        public ConnectionMetaInformation MetaInformation { get; set; } = new ConnectionMetaInformation();

        public DataEntryConnection DataEntry { get; set; } = new DataEntryConnection();

        public bool AllowViewPasswordAction { get; set; }

        public bool ExcludeFromNotifications { get; set; }

        /// <summary>
        /// Whether the user's own settings for the entry are left out when it opens.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool DisableUserSpecificSettings { get; set; }

        public IDracConnection IDrac { get; set; } = new IDracConnection();

        public ILOConnection ILO { get; set; } = new ILOConnection();

        public OTPConnection OTP { get; set; } = new OTPConnection();

        public WebConnection Web { get; set; } = new WebConnection();

        public string Password { get; set; }

        public ProxyTunnelConnection ProxyTunnel { get; set; } = new ProxyTunnelConnection();

        public TerminalConnection Terminal { get; set; } = new TerminalConnection();

        public TerminalConnection TerminalMac { get; set; } = new TerminalConnection();

        public TeamViewerConnection TeamViewer { get; set; } = new TeamViewerConnection();

        public bool UseHostRepository { get; set; }

        public VNCConnection VNC { get; set; } = new VNCConnection();

        public CmdConnection Cmd { get; set; } = new CmdConnection();

        public string WakeOnLANBroadcastIPAddress { get; set; }

        public int WakeOnLANPort { get; set; } = 7;

        public string UserName { get; set; }

        public DocumentConnection Document { get; set; } = new DocumentConnection();

        public string CreationSource { get; set; }

        public bool OpenEmbedded { get; set; }

        public PlayListConnection PlayList { get; set; } = new PlayListConnection();

        public string Status { get; set; }

        public string StatusMessage { get; set; }

        public SyncConnection Sync { get; set; } = new SyncConnection();

        [XmlIgnore]
        public bool HasOfflineEmbeddedDataInfo => this.OfflineEmbeddedDataInfo != null;

        [XmlIgnore]
        public string HostUserName
        {
            get => this.UserName;
            set => this.UserName = value;
        }

        [XmlIgnore]
        public IntelligentCacheAction IntelligentCacheAction { get; set; }

        public OfflineAction OfflineAction { get; set; }

        public Attachments.OfflineEmbeddedDataInfo OfflineEmbeddedDataInfo { get; set; }

        public SecurityConnection Security { get; set; } = new SecurityConnection();

        [XmlIgnore]
        public SerializationMode SerializationMode { get; set; }

        /// <summary>
        /// The user name of the root entry of a data source.
        /// </summary>
        public ConnectionRoot Root { get; set; }

        [XmlIgnore]
        public Connection Parent { get; set; }

        [XmlIgnore]
        public List<Connection> Children { get; } = new List<Connection>();

        [XmlIgnore]
        public Connection[] ChildrenSorted => this.Children.OrderBy(c => c.Name, StringComparer.CurrentCultureIgnoreCase).ToArray();

        /// <summary>
        /// The sub-entries as the data source keeps them: inside their parent's record.
        /// </summary>
        [XmlArray("SubConnections")]
        [Newtonsoft.Json.JsonIgnore]
        public Connection[] SubConnections
        {
            get => this.Children.Count == 0 ? null : this.ChildrenSorted;
            set
            {
                foreach (var child in value ?? new Connection[0])
                {
                    this.AddChild(child);
                }
            }
        }

        [XmlIgnore]
        public int ChildrenCount => this.Children.Count;

        [XmlIgnore]
        public bool HasChildren => this.Children.Count > 0;

        [XmlIgnore]
        public bool IsChild => this.Parent != null;

        [XmlIgnore]
        public bool IsSecureGroup => this.ConnectionType == ConnectionType.Group && this.Credentials.CredentialType != CredentialResolverConnectionType.None;

        /// <summary>
        /// The first of the entry's groups.
        /// </summary>
        [XmlIgnore]
        public string GroupMain
        {
            get => this.Group?.Split(';')[0];
            set => this.Group = value;
        }

        /// <summary>
        /// Each of the entry's groups.
        /// </summary>
        [XmlIgnore]
        public string[] Groups => string.IsNullOrEmpty(this.Group) ? new string[0] : this.Group.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        [XmlIgnore]
        public bool HasImage => this.Image != null;

        public string ImageMD5 { get; set; }

        [XmlIgnore]
        public string NameExpanded => this.Name;

        /// <summary>
        /// The name with the entry's main group: "Group\Sub\Name".
        /// </summary>
        [XmlIgnore]
        public string NameFull => string.IsNullOrEmpty(this.GroupMain) ? this.Name : this.GroupMain + "\\" + this.Name;

        /// <summary>
        /// The SVG image of the entry: its image name without a "#RRGGBB" colour, or else its type.
        /// </summary>
        [XmlIgnore]
        public string SvgName => string.IsNullOrEmpty(this.ImageName) ? this.ConnectionType.ToString() : this.ImageName.Split('#')[0];

        public AddOnConnection AddOn { get; set; } = new AddOnConnection();

        public string CreatedBy { get; set; }

        public DateTime? CreationDateTime { get; set; }

        public string CredentialConnectionGroup { get; set; }

        public bool LocalTemplate { get; set; }

        public string TemplateGroup { get; set; }

        public string TemplateGroupData { get; set; }

        public string TemplateName { get; set; }

        /// <summary>
        /// The ID of the template that the entry was made from.
        /// </summary>
        public string TemplateSourceID { get; set; }

        /// <summary>
        /// The name of the entry's kind; for a data entry, the name of its main kind of information.
        /// </summary>
        [XmlIgnore]
        public string ConnectionTypeName
        {
            get
            {
                if (this.ConnectionType == ConnectionType.DataEntry && this.DataEntry.ConnectionTypes.Count > 0)
                {
                    var dataEntryConnectionType = this.DataEntry.ConnectionTypes[0].DataEntryConnectionType;
                    return dataEntryConnectionType == DataEntryConnectionType.EMail ? Properties.BusinessResources.DataEntryConnectionType_EmailAccount : dataEntryConnectionType.ToString();
                }

                return this.ConnectionType.ToString();
            }
        }

        [XmlIgnore]
        public string HostDomain
        {
            get => this.Domain;
            set => this.Domain = value;
        }

        [XmlIgnore]
        public string HostPassword
        {
            get => this.Password;
            set => this.Password = value;
        }
        #endregion

        #region Methods
        /// <summary>
        /// The web settings of the entry: a web data entry's own, copied out of its data entry, or else those of <see cref="Web"/>.
        /// </summary>
        public IWebConnection AsWebConnection()
        {
            if (this.ConnectionType != ConnectionType.Web)
            {
                return this.Web;
            }

            return new WebConnection
            {
                OTPCodeSize = this.DataEntry.WebOTPCodeSize,
                OTPCredentialId = this.DataEntry.WebOTPCredentialId,
                OTPHashAlgorithm = this.DataEntry.WebOTPHashAlgorithm,
                OTPKey = this.DataEntry.WebOTPKey,
                OTPPrivateVaultSearchString = this.DataEntry.WebOTPPrivateVaultSearchString,
                OTPTimeStep = this.DataEntry.WebOTPTimeStep,
            };
        }

        public static Connection CreateRoot(Guid? repositoryID)
        {
            return new Connection
            {
                ID = repositoryID ?? Guid.Empty,
                ConnectionType = ConnectionType.Root,
                RepositoryID = repositoryID?.ToString(),
                Root = new ConnectionRoot(),
            };
        }

        /// <summary>
        /// A group path and each of its parents: "A\B" gives "A" and "A\B".
        /// </summary>
        /// <summary>
        /// Whether the credential ID names one of the fixed credential choices rather than a credential entry.
        /// </summary>
        public static bool IsStaticCredentialID(string credentialID)
        {
            if (string.IsNullOrEmpty(credentialID))
            {
                return false;
            }

            return !Guid.TryParse(credentialID, out Guid id) || StaticCredentialIDs.Contains(id);
        }

        public static string[] SplitGroup(string group)
        {
            if (string.IsNullOrEmpty(group))
            {
                return new string[0];
            }

            var parts = group.Split('\\');
            var result = new string[parts.Length];
            for (var i = 0; i < parts.Length; i++)
            {
                result[i] = string.Join("\\", parts, 0, i + 1);
            }

            return result;
        }

        /// <summary>
        /// A deep copy of the entry with the same ID.
        /// </summary>
        public Connection Clone()
        {
            return this.Clone(true);
        }

        /// <summary>
        /// A deep copy of the entry; a new ID unless keepSameID.
        /// </summary>
        public Connection Clone(bool keepSameID)
        {
            var clone = this.Copy();
            if (!keepSameID)
            {
                clone.ID = Guid.NewGuid();
            }

            return clone;
        }

        /// <summary>
        /// Lets go of the children and parent of a copy that is no longer used.
        /// </summary>
        public void Dispose()
        {
            this.Children.Clear();
            this.Parent = null;
        }

        /// <summary>
        /// Renames the group oldValue, and the groups under it, to newValue in the entry's groups; true when one changed.
        /// </summary>
        public bool ReplaceGroup(string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(this.Group) || string.IsNullOrEmpty(oldValue))
            {
                return false;
            }

            var changed = false;
            var groups = this.Group.Split(';').Select(g =>
            {
                if (string.Equals(g, oldValue, StringComparison.OrdinalIgnoreCase))
                {
                    changed = true;
                    return newValue;
                }

                if (g.StartsWith(oldValue + "\\", StringComparison.OrdinalIgnoreCase))
                {
                    changed = true;
                    return newValue + g.Substring(oldValue.Length);
                }

                return g;
            }).ToArray();

            if (changed)
            {
                this.Group = string.Join(";", groups);
            }

            return changed;
        }

        /// <summary>
        /// A deep copy of the entry, through its XML form, with the same ID.
        /// </summary>
        public Connection Copy()
        {
            var serializer = new XmlSerializer(typeof(Connection));
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, this);
                stream.Position = 0;
                return (Connection)serializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// Whether entries of the kind keep their host and credentials in their terminal settings (SSH, Telnet, terminals).
        /// </summary>
        internal static bool IsTerminalType(ConnectionType connectionType)
        {
            switch (connectionType)
            {
                case ConnectionType.SSHShell:
                case ConnectionType.SSHShellScript:
                case ConnectionType.SSHTunnel:
                case ConnectionType.NativeSshTunnel:
                case ConnectionType.Telnet:
                case ConnectionType.TelnetRLogin:
                case ConnectionType.Terminal:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Sets the password that the entry connects with, where its kind keeps it; false for the root and groups, which keep none.
        /// </summary>
        public bool SetPassword(string password)
        {
            switch (this.ConnectionType)
            {
                case ConnectionType.Root:
                case ConnectionType.Group:
                    return false;
                case ConnectionType.ProxyTunnel:
                    this.ProxyTunnel.Password = password;
                    break;
                case ConnectionType.VPN:
                    this.VPN.Password = password;
                    break;
                default:
                    if (IsTerminalType(this.ConnectionType))
                    {
                        this.Terminal.Password = password;
                    }
                    else
                    {
                        this.Password = password;
                    }

                    break;
            }

            return true;
        }

        /// <summary>
        /// Sets the domain that the entry connects with.
        /// </summary>
        public void SetDomain(string domain)
        {
            this.Domain = domain;
        }

        /// <summary>
        /// Sets the host that the entry connects to.
        /// </summary>
        public void SetHost(string host)
        {
            this.Host = host;
        }

        /// <summary>
        /// Sets the user name that the entry connects with, where its kind keeps it.
        /// </summary>
        public void SetUserName(string userName)
        {
            switch (this.ConnectionType)
            {
                case ConnectionType.ProxyTunnel:
                    this.ProxyTunnel.Username = userName;
                    break;
                case ConnectionType.VPN:
                    this.VPN.UserName = userName;
                    break;
                default:
                    if (IsTerminalType(this.ConnectionType))
                    {
                        this.Terminal.Username = userName;
                    }
                    else
                    {
                        this.UserName = userName;
                    }

                    break;
            }
        }

        /// <summary>
        /// Takes child out of this entry's sub-entries.
        /// </summary>
        public void RemoveChild(Connection child)
        {
            if (this.Children.Remove(child))
            {
                child.Parent = null;
            }
        }

        /// <summary>
        /// Makes child a sub-entry of this one, taking it from its former parent.
        /// </summary>
        public void AddChild(Connection child)
        {
            if (child.Parent != null && child.Parent != this)
            {
                child.Parent.Children.Remove(child);
            }

            child.Parent = this;
            if (!this.Children.Contains(child))
            {
                this.Children.Add(child);
            }
        }

        /// <summary>
        /// Removes the credentials kept in the entry itself.
        /// </summary>
        public void ClearCredential()
        {
            this.SetUserName(string.Empty);
            this.SetPassword(string.Empty);
            this.Domain = string.Empty;
        }

        /// <summary>
        /// A deep copy of the entry, with copies of its sub-entries when includeChildren; new IDs unless keepSameID.
        /// </summary>
        public Connection Clone(bool keepSameID, bool includeChildren)
        {
            var clone = this.Clone(keepSameID);
            if (includeChildren)
            {
                foreach (var child in this.ChildrenSorted)
                {
                    clone.AddChild(child.Clone(keepSameID, true));
                }
            }

            return clone;
        }

        /// <summary>
        /// The entry's name, as the lists that show entries (the VPN sessions) write it.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
        #endregion

        public bool AllowClipboard { get; set; }

        public AlternateHostMode AlternateHostMode { get; set; }

        public string Color { get; set; }

        public string ColorMode { get; set; }

        public string CredentialDynamicDescription { get; set; }

        public string CredentialPrivateVaultSearchString { get; set; }

        public Guid DataSourceID { get; set; }

        public ConnectionDisplayMode DisplayMode { get; set; }

        public GroupDetails GroupDetails { get; set; } = new GroupDetails();

        public HubConnection Hub { get; set; } = new HubConnection();

        [XmlIgnore]
        public bool IsQuickConnect { get; set; }

        [XmlIgnore]
        public bool IsReadOnly { get; set; }

        public ShortcutConnection Shortcut { get; set; } = new ShortcutConnection();

        public DateTime? UpdateDateTime { get; set; }

        public string UpdatedBy { get; set; }

        public string AlternateShell { get; set; }

        public SolroTiarkPSMConnection SolroTiarkPSM { get; set; } = new SolroTiarkPSMConnection();

        public CredentialInheritedMode CredentialInheritedMode { get; set; }

        public DomainOverrideType DomainOverrideType { get; set; }

        public string PamCredentialID { get; set; }

        public string PamCredentialName { get; set; }

        public string GroupTab { get; set; }

        public bool IsExternalRepository { get; set; }

        public ReconnectMode ReconnectMode { get; set; }

        public ConnectionRecording Recording { get; set; } = new ConnectionRecording();

        public Guid SecurityGroup { get; set; }

        public ConnectionStats Stats { get; set; } = new ConnectionStats();

        public string TabGroupMode { get; set; }

        public string TabTitle { get; set; }

        public string UserNameFormat { get; set; }

        public WebBrowserApplication WebBrowserApplication { get; set; }

        public string WebBrowserUrl { get; set; }

        public string ImportSource { get; set; }

        public global::RemoteDesktopManager.AddOn.CredentialInfo ExtractCredentials(bool applyCredentials, bool resolve)
        {
            return Kernel.ConnectionService.ExtractCredentials(this, applyCredentials, resolve);
        }

        public string ExtractDomain(bool applyCredentials)
        {
            return Kernel.ConnectionService.ExtractDomain(this, applyCredentials);
        }

        public string ExtractHostName(bool applyCredentials)
        {
            return Kernel.ConnectionService.ExtractHostName(this, applyCredentials);
        }

        public string ExtractPassword(bool applyCredentials)
        {
            return Kernel.ConnectionService.ExtractPassword(this, applyCredentials);
        }

        /// <summary>
        /// The address of the entry: a data entry's URL, a web session's address, otherwise its host.
        /// </summary>
        public string ExtractUrl(bool applyCredentials)
        {
            if (this.ConnectionType == ConnectionType.DataEntry && !string.IsNullOrEmpty(this.DataEntry.Url))
            {
                return this.DataEntry.Url;
            }

            if (!string.IsNullOrEmpty(this.WebBrowserUrl))
            {
                return this.WebBrowserUrl;
            }

            return this.ExtractHostName(applyCredentials);
        }

        public string ExtractUserName(bool applyCredentials)
        {
            return Kernel.ConnectionService.ExtractUserName(this, applyCredentials);
        }

        /// <summary>
        /// Adds a folder to the folders the entry stands in (a shortcut), once.
        /// </summary>
        public void MergeMultiGroups(string group)
        {
            if (this.Groups.Any(g => string.Equals(g, group ?? string.Empty, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            this.Group = string.IsNullOrEmpty(this.Group) ? group : this.Group + ";" + group;
        }

        public Connection Prepare(bool applyCredentials, bool openOffline = false)
        {
            return Kernel.ConnectionService.Prepare(this, applyCredentials, true, !openOffline);
        }

        /// <summary>
        /// The formatted name is worked out from the name each time; nothing is kept to forget.
        /// </summary>
        public void ResetNameFormatted()
        {
        }
    }
}
