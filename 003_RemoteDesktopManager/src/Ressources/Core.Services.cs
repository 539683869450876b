/*
 * Declares service contracts and the small result interfaces that some operations hand back; no
 * implementation sits in this namespace. Most service interfaces extend IService, either directly
 * or through the base connection-type interfaces. The connection, data-entry and document type
 * services each extend both the generic IBaseConnectionTypeService, with their own type enum and
 * descriptor, and its non-generic form. Many queries can be asked in two ways: about a Connection
 * entry, or about a type enum plus a sub-type string. The result interfaces combine a Canceled
 * flag with the values that were chosen.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Resolves a Connection to its type descriptor and answers host, credential and capability
    /// questions about it. Several capabilities come in two overloads, one taking a Connection and
    /// one taking a ConnectionType plus sub-type string, so callers without an entry can still ask
    /// by type.
    /// </summary>
    public interface IConnectionTypeService : IBaseConnectionTypeService<Daldevel.RemoteDesktopManager.ConnectionType, Daldevel.RemoteDesktopManager.Business.ConnectionTypeDescriptor>, Daldevel.RemoteDesktopManager.Services.IBaseConnectionTypeService, Daldevel.RemoteDesktopManager.Services.IService
    {
        void AfterConnect(Daldevel.RemoteDesktopManager.Business.Connection connection);
        /// <summary>
        /// The declared return type is the base BaseConnectionOverride, so callers that need a
        /// specific override must cast or test the returned object.
        /// </summary>
        Daldevel.RemoteDesktopManager.Business.BaseConnectionOverride CreateConnectionOverride(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
        /// <summary>
        /// Find returns the concrete ConnectionTypeDescriptor named in the generic base, while
        /// GetDescriptor below returns the wider BaseConnectionTypeDescriptor for the same kind of
        /// input, so the two are not interchangeable at compile time.
        /// </summary>
        Daldevel.RemoteDesktopManager.Business.ConnectionTypeDescriptor Find(Daldevel.RemoteDesktopManager.Business.Connection connection);
        Daldevel.RemoteDesktopManager.ConnectionRootType GetConnectionRootType(Daldevel.RemoteDesktopManager.Business.Connection connection);
        string GetDefaultOS(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
        /// <summary>
        /// GetDefaultPort and GetHostPort both take a Connection and return an int, but they are
        /// separate members, so a caller wanting the port actually set on the entry must not assume
        /// one stands in for the other.
        /// </summary>
        int GetDefaultPort(Daldevel.RemoteDesktopManager.Business.Connection connection);
        Daldevel.RemoteDesktopManager.Business.BaseConnectionTypeDescriptor GetDescriptor(Daldevel.RemoteDesktopManager.Business.Connection connection);
        /// <summary>
        /// Returns the descriptors for one ConnectionType as an array typed to the
        /// IConnectionTypeDescriptor interface, which matches the parameter type that IsOfType
        /// accepts.
        /// </summary>
        Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor[] GetDescriptors(Daldevel.RemoteDesktopManager.ConnectionType type);
        string GetHost(Daldevel.RemoteDesktopManager.Business.Connection connection);
        /// <summary>
        /// The credential getters (CredentialInfo, domain, password, user name and private key)
        /// share a resolving flag that defaults to true. Callers that omit it get the resolving
        /// path, and passing false selects the other path for the same connection.
        /// </summary>
        global::RemoteDesktopManager.AddOn.CredentialInfo GetHostCredentialInfo(Daldevel.RemoteDesktopManager.Business.Connection connection, bool resolving = true);
        string GetHostDomain(Daldevel.RemoteDesktopManager.Business.Connection connection, bool resolving = true);
        /// <summary>
        /// GetHostExtended and GetHostUrlMain have no matching setter here, unlike GetHost,
        /// GetHostFull, GetHostWithPort and GetHostUrl, which each pair with a SetHost method of
        /// the same form.
        /// </summary>
        string GetHostExtended(Daldevel.RemoteDesktopManager.Business.Connection connection);
        string GetHostFull(Daldevel.RemoteDesktopManager.Business.Connection connection);
        /// <summary>
        /// Reports whether the entry prompts for credentials. Callers can check this before reading
        /// the credential getters above.
        /// </summary>
        bool GetHostHasPromptForCredentials(Daldevel.RemoteDesktopManager.Business.Connection connection);
        string GetHostPassword(Daldevel.RemoteDesktopManager.Business.Connection connection, bool resolving = true);
        int GetHostPort(Daldevel.RemoteDesktopManager.Business.Connection connection);
        string GetHostUrl(Daldevel.RemoteDesktopManager.Business.Connection connection);
        string GetHostUrlMain(Daldevel.RemoteDesktopManager.Business.Connection connection);
        string GetHostUserName(Daldevel.RemoteDesktopManager.Business.Connection connection, bool resolving = true);
        /// <summary>
        /// The WithPort form pairs with SetHostWithPort, which takes a single host string, so a
        /// value read here can be handed back to that setter unchanged.
        /// </summary>
        string GetHostWithPort(Daldevel.RemoteDesktopManager.Business.Connection connection);
        string GetParameterValue(Daldevel.RemoteDesktopManager.Business.Connection connection);
        Daldevel.RemoteDesktopManager.Business.DataPrivateKey GetPrivateKey(Daldevel.RemoteDesktopManager.Business.Connection connection, bool resolving = true);
        /// <summary>
        /// Two GetTypeID overloads: this one reads the type from an entry, and the next takes the
        /// ConnectionType and sub-type directly, for callers that have no Connection yet.
        /// </summary>
        string GetTypeID(Daldevel.RemoteDesktopManager.Business.Connection connection);
        string GetTypeID(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
        string GetTypeName(Daldevel.RemoteDesktopManager.Business.Connection connection);
        bool IsOfType(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor type);
        /// <summary>
        /// Unlike the two-argument overload, this one receives an explicit ConnectionType alongside
        /// the connection, so the caller decides which type enum the test is made against.
        /// </summary>
        bool IsOfType(Daldevel.RemoteDesktopManager.ConnectionType connectionType, Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor type);
        bool IsSupported(Daldevel.RemoteDesktopManager.Business.Connection connection);
        bool IsSupported(Daldevel.RemoteDesktopManager.ConnectionType type, string subType);
        void SetHost(Daldevel.RemoteDesktopManager.Business.Connection connection, string host);
        void SetHostDomain(Daldevel.RemoteDesktopManager.Business.Connection connection, string domain);
        void SetHostFull(Daldevel.RemoteDesktopManager.Business.Connection connection, string host);
        /// <summary>
        /// Unlike the other host setters, both SetHostPassword overloads return a bool, so callers
        /// can tell whether the password was applied. The SecureString overload lets the caller
        /// keep the password out of a plain string.
        /// </summary>
        bool SetHostPassword(Daldevel.RemoteDesktopManager.Business.Connection connection, string password);
        bool SetHostPassword(Daldevel.RemoteDesktopManager.Business.Connection connection, System.Security.SecureString password);
        void SetHostPort(Daldevel.RemoteDesktopManager.Business.Connection connection, int port);
        void SetHostUrl(Daldevel.RemoteDesktopManager.Business.Connection connection, string url);
        void SetHostUserName(Daldevel.RemoteDesktopManager.Business.Connection connection, string userName);
        void SetHostWithPort(Daldevel.RemoteDesktopManager.Business.Connection connection, string host);
        void SetPrivateKey(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.Business.DataPrivateKey privateKey);
        bool SupportBatchEdit(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
        bool SupportConnectionString(Daldevel.RemoteDesktopManager.Business.Connection connection);
        bool SupportConsole(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
        bool SupportEmbedded(Daldevel.RemoteDesktopManager.Business.Connection connection);
        /// <summary>
        /// The embedded and external checks add an int subMode to the type and sub-type, so the
        /// same type can answer differently per mode; the Connection overloads carry no mode
        /// argument.
        /// </summary>
        bool SupportEmbedded(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType, int subMode);
        bool SupportExternal(Daldevel.RemoteDesktopManager.Business.Connection connection);
        bool SupportExternal(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType, int subMode);
        bool SupportFullScreen(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
        /// <summary>
        /// The two log-close queries return a ConnectionLogCloseMode rather than a bool, giving a
        /// separate answer for embedded and for external sessions.
        /// </summary>
        Daldevel.RemoteDesktopManager.ConnectionLogCloseMode SupportLogCloseEmbedded(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
        Daldevel.RemoteDesktopManager.ConnectionLogCloseMode SupportLogCloseExternal(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
        bool SupportLogOff(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
        bool SupportNavigateTo(Daldevel.RemoteDesktopManager.Business.Connection connection);
        bool SupportNoConsole(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
        /// <summary>
        /// Takes an array of connections and returns a single bool for the whole set. The result
        /// for an empty array is not defined by this contract.
        /// </summary>
        bool SupportNoCredentialLogon(Daldevel.RemoteDesktopManager.Business.Connection[] connections);
        bool SupportNoCredentialLogon(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
        bool SupportOpen(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
        bool SupportReconnectEmbedded(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
        /// <summary>
        /// The only capability keyed by ConnectionType without a sub-type; it takes an isExternal
        /// flag instead, so the answer can differ between external and embedded use of the same
        /// type.
        /// </summary>
        bool SupportSecureGatewayUsage(Daldevel.RemoteDesktopManager.ConnectionType connectionType, bool isExternal);
        bool SupportSessionRecording(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
        bool SupportUserSettings(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
    }

    /// <summary>
    /// Console entry contract; Run takes the raw argument array and returns a nullable int.
    /// </summary>
    public interface IConsoleService : Daldevel.RemoteDesktopManager.Services.IService
    {
        void Reset();
        /// <summary>
        /// A null result is distinct from every integer, so callers must check HasValue before
        /// treating the value as a status.
        /// </summary>
        System.Nullable<int> Run(string[] args);
    }
    /// <summary>
    /// Lists contact type descriptors and looks one up by contact type enum plus sub-type string,
    /// mirroring the lookups used for connection types.
    /// </summary>
    public interface IContactTypeService : IService
    {
        Daldevel.RemoteDesktopManager.Business.ContactTypeDescriptor[] Descriptors { get; }
        Daldevel.RemoteDesktopManager.Business.ContactTypeDescriptor Find(Daldevel.RemoteDesktopManager.ContactConnectionType connectionType, string connectionSubType);
        string GetTypeID(Daldevel.RemoteDesktopManager.ContactConnectionType connectionType, string connectionSubType);
    }
    /// <summary>
    /// Carries the choices made when converting an entry with a template. Every member is settable,
    /// so one side fills it and the other reads it.
    /// </summary>
    public interface IConvertWithTemplateResult
    {
        /// <summary>
        /// The Keep flags are independent bools, so any combination of fields can be preserved.
        /// AddTemplateSubConnections and ClearCurrentSubConnections are also independent, so both
        /// can be true at once.
        /// </summary>
        bool AddTemplateSubConnections { get; set; }
        bool Canceled { get; set; }
        bool ClearCurrentSubConnections { get; set; }
        bool KeepCredentials { get; set; }
        bool KeepCustomImage { get; set; }
        bool KeepDescription { get; set; }
        bool KeepGroup { get; set; }
        bool KeepHost { get; set; }
        bool KeepInformation { get; set; }
        bool KeepVPN { get; set; }
        /// <summary>
        /// Identifies the template chosen; it is a string, not a descriptor, so the consumer
        /// resolves it itself.
        /// </summary>
        string TemplateID { get; set; }
    }
    /// <summary>
    /// Result of choosing a new type for an entry: the chosen descriptor together with a detail ID
    /// string.
    /// </summary>
    public interface IConvertWithTypeResult
    {
        bool Canceled { get; set; }
        string SelectedDetailID { get; set; }
        Daldevel.RemoteDesktopManager.Business.ConnectionTypeDescriptor SelectedTypeDescriptor { get; set; }
    }
    public interface ICookiesService : IService
    {
        /// <summary>
        /// Returns a System.Net.CookieContainer for a url, which is the type HttpWebRequest and
        /// HttpClientHandler accept for cookie handling.
        /// </summary>
        System.Net.CookieContainer GetCookieContainer(string url);
    }
    public interface ICountryService : IService
    {
        /// <summary>
        /// Countries is a SortableBindingList, so it can be bound directly to list controls.
        /// GetCountryCode and GetCountryName are the two directions of the lookup between name and
        /// code.
        /// </summary>
        Daldevel.RemoteDesktopManager.Business.SortableBindingList<Daldevel.RemoteDesktopManager.Business.CountryInfo> Countries { get; }
        string GetCountryCode(string countryName);
        string GetCountryName(string countryCode);
    }
    /// <summary>
    /// Exposes only a Name, so entries listed by GetAvailableEntries identify targets and carry no
    /// secrets.
    /// </summary>
    public interface ICredentialEntry
    {
        string Name { get; }
    }
    /// <summary>
    /// Stores and reads user and password pairs keyed by a target name. Read, Write and
    /// ResolvePamCredentials report success through a bool.
    /// </summary>
    public interface ICredentialService : Daldevel.RemoteDesktopManager.Services.IService
    {
        void Delete(string targetName);
        Daldevel.RemoteDesktopManager.Services.ICredentialEntry[] GetAvailableEntries();
        /// <summary>
        /// C# requires out parameters to be assigned before a normal return, so user and password
        /// hold values even when false is returned; callers should act on the bool, not on those
        /// values.
        /// </summary>
        bool Read(string target, out string user, out string password);
        /// <summary>
        /// Like Read, it returns its results through out parameters, here also a domain, with a
        /// bool for success. It takes a Connection rather than a target name.
        /// </summary>
        bool ResolvePamCredentials(Daldevel.RemoteDesktopManager.Business.Connection connection, out string username, out string password, out string domain);
        bool TargetNameExists(string targetName);
        /// <summary>
        /// Returns a bool rather than throwing on the expected failure path, and takes a comment
        /// stored with the entry. Delete, by contrast, returns nothing.
        /// </summary>
        bool Write(string target, string user, string password, string comment);
    }
    /// <summary>
    /// Read-only result of choosing a credential type: the resolver type enum plus a sub-type
    /// string, or Canceled.
    /// </summary>
    public interface ICredentialTypeResult
    {
        bool Canceled { get; }
        string ConnectionSubType { get; }
        Daldevel.RemoteDesktopManager.CredentialResolverConnectionType CredentialType { get; }
    }
    /// <summary>
    /// Looks up a custom image by name, either as a hex color string or as a large image.
    /// </summary>
    public interface ICustomImageService : IService
    {
        string GetCustomImageColorHex(string imageName);
        Daldevel.Drawing.Image LoadCustomLargeImage(string imageName);
    }
    /// <summary>
    /// Takes a parameter object and returns a password object, so every input and output passes
    /// through those two business types.
    /// </summary>
    public interface ISolroTiarkAimService : Daldevel.RemoteDesktopManager.Services.IService
    {
        Daldevel.RemoteDesktopManager.Business.SolroTiarkAimPassword GetPassword(Daldevel.RemoteDesktopManager.Business.SolroTiarkAimParameter parameters);
    }
    /// <summary>
    /// Result of picking a host, with a settable Canceled flag and the chosen host string.
    /// </summary>
    public interface ISolroTiarkHostResult
    {
        bool Canceled { get; set; }
        string SelectedHost { get; set; }
    }
    /// <summary>
    /// Type service for data entries. Besides the generic base, it adds the clipboard actions and a
    /// family of Touch methods that take the entry and, for most of them, an OpenSessionComment
    /// prompt.
    /// </summary>
    public interface IDataEntryConnectionTypeService : IService, Daldevel.RemoteDesktopManager.Services.IBaseConnectionTypeService<Daldevel.RemoteDesktopManager.DataEntryConnectionType, Daldevel.RemoteDesktopManager.Business.DataEntryConnectionTypeDescriptor>, Daldevel.RemoteDesktopManager.Services.IBaseConnectionTypeService
    {
        /// <summary>
        /// Maps one ConnectionDisplayMode to the display mode used for data entries, taking and
        /// returning the same enum.
        /// </summary>
        Daldevel.RemoteDesktopManager.ConnectionDisplayMode GetDataEntryDisplayMode(Daldevel.RemoteDesktopManager.ConnectionDisplayMode displayMode);
        /// <summary>
        /// Returns the enabled clipboard custom actions as an array for the given entry.
        /// </summary>
        Daldevel.RemoteDesktopManager.Business.ConnectionCustomAction[] GetEnabledClipboardCustomAction(Daldevel.RemoteDesktopManager.Business.Connection connection);
        string GetTypeID(Daldevel.RemoteDesktopManager.DataEntryConnectionType connectionType, string connectionSubType);
        void SuppliedLoginCredentials(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.Business.OpenSessionComment comment);
        void TouchCopyConnectionString(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.Business.OpenSessionComment prompt);
        /// <summary>
        /// TouchCopyCustomData takes a label string where its siblings take an OpenSessionComment
        /// prompt, so no prompt object is passed for this case.
        /// </summary>
        void TouchCopyCustomData(Daldevel.RemoteDesktopManager.Business.Connection connection, string customDataLabel);
        void TouchCopyDomain(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.Business.OpenSessionComment prompt, string description);
        void TouchCopyPassword(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.Business.OpenSessionComment prompt, string description);
        void TouchCopyUserName(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.Business.OpenSessionComment prompt, string description);
        /// <summary>
        /// Both credential and connection are Connection instances. The first is the credential
        /// entry and the second is the entry it was used for, so swapping them compiles silently.
        /// </summary>
        void TouchCredentialUsed(Daldevel.RemoteDesktopManager.Business.Connection credential, Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.CredentialRepositoryDestination destination);
        void TouchExecuteTypingMacro(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.Business.OpenSessionComment prompt);
        void TouchLoginCredentials(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.Business.OpenSessionComment prompt);
        void TouchViewPassword(Daldevel.RemoteDesktopManager.Business.Connection connection, Daldevel.RemoteDesktopManager.Business.OpenSessionComment prompt);
    }
    /// <summary>
    /// Holds the current data source, the list of data sources and the per-source session states,
    /// and raises DataSourceChanged.
    /// </summary>
    public interface IDataSourceService : IService
    {
        /// <summary>
        /// DisableDataSourceChanged is a settable flag beside this event. Callers that set it
        /// around bulk changes need to clear it again afterwards.
        /// </summary>
        event System.EventHandler DataSourceChanged;
        bool AllowDataSourceSettingsHistory { get; }
        Daldevel.RemoteDesktopManager.Business.DataSourceSessionState CurrentSessionState { get; }
        string DBID { get; }
        /// <summary>
        /// The current source can be set through this property and is also returned by
        /// GetCurrentDataSource, while GetDefaultDataSource is a separate lookup.
        /// </summary>
        Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource DataSource { get; set; }
        Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource[] DataSources { get; }
        bool DisableDataSourceChanged { get; set; }
        bool IsAdvancedDataSource { get; }
        bool IsHub { get; }
        bool IsReadOnly { get; }
        /// <summary>
        /// IsReady and IsReadyOrOffline are separate flags, so code that can run against an offline
        /// source should test the second.
        /// </summary>
        bool IsReady { get; }
        bool IsReadyOrOffline { get; }
        Daldevel.RemoteDesktopManager.Business.DataSourceUserSettings UserSettings { get; }
        bool ApplyPolicies(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings);
        /// <summary>
        /// Session states are added as whole objects but removed by a data source id string, so the
        /// removal key comes from the id of the source.
        /// </summary>
        void AddSessionState(Daldevel.RemoteDesktopManager.Business.DataSourceSessionState state);
        bool CanSaveDataSourcePassword(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource);
        Daldevel.RemoteDesktopManager.Business.DataSourceSettings CreateNewDataSourceSettings();
        /// <summary>
        /// FindDataSource accepts the id as a string or as a Guid. The DataSourceID and DBID
        /// lookups are separate members, and FindDataSourceIDByDBID returns only the id string.
        /// </summary>
        Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource FindDataSource(string id);
        Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource FindDataSource(System.Guid id);
        Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource FindDataSourceByDataSourceID(string dataSourceID);
        Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource FindDataSourceByDBID(string dbid);
        string FindDataSourceIDByDBID(string dbid);
        Daldevel.RemoteDesktopManager.Business.DataSourcePowerShellCredentials FindPowerShellCredentials(string dataSourceId);
        Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource GetCurrentDataSource();
        Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource GetDefaultDataSource();
        string ProcessDataSourceSettingSerial();
        /// <summary>
        /// Takes the candidate data source as a parameter, so it can be checked before it becomes
        /// the current one.
        /// </summary>
        bool IsDataSourceOnline(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource newDataSource);
        void RemoveSessionState(string dataSourceId);
        void SaveUserSettings();
        void SelectDataSource();
        /// <summary>
        /// Takes the data source together with the new settings object to store for it.
        /// CreateNewDataSourceSettings supplies a fresh settings instance, and ApplyPolicies
        /// reports through a bool.
        /// </summary>
        void SaveDataSourceSettings(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource, Daldevel.RemoteDesktopManager.Business.DataSourceSettings newDataSourceSettings);
        void Tick();
    }
    public interface IDataSourceTypeService : IService
    {
        /// <summary>
        /// Exposes the available data source types as instances of BaseConnectionDataSource rather
        /// than as a type enum.
        /// </summary>
        Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource[] DataSourceTypes { get; }
    }
    public interface IDiagnosticService : IService
    {
        /// <summary>
        /// The IEnumerable return can be a deferred sequence, so callers that walk it more than
        /// once should copy it into a list first.
        /// </summary>
        System.Collections.Generic.IEnumerable<Daldevel.RemoteDesktopManager.Business.Connection> AnalyseDuplicateGroups();
        string CreateDiagnosticReport();
    }
    /// <summary>
    /// Type service for document entries. Besides the generic base, it finds descriptors by file
    /// name, exports content, and prepares a document for opening.
    /// </summary>
    public interface IDocumentTypeService : IBaseConnectionTypeService<Daldevel.RemoteDesktopManager.DocumentConnectionType, Daldevel.RemoteDesktopManager.Business.DocumentTypeDescriptor>, Daldevel.RemoteDesktopManager.Services.IBaseConnectionTypeService, Daldevel.RemoteDesktopManager.Services.IService
    {
        byte[] ExportDocumentToBytes(Daldevel.RemoteDesktopManager.Business.Connection connection);
        string ExportDocumentToString(Daldevel.RemoteDesktopManager.Business.Connection connection);
        /// <summary>
        /// Find works from a file name alone, so a descriptor can be chosen before any Connection
        /// exists; the other overload reads it from an entry.
        /// </summary>
        Daldevel.RemoteDesktopManager.Business.DocumentTypeDescriptor Find(string fileName);
        Daldevel.RemoteDesktopManager.Business.DocumentTypeDescriptor Find(Daldevel.RemoteDesktopManager.Business.Connection connection);
        /// <summary>
        /// File filters are returned as string arrays, either for a document type plus sub-type or
        /// for an entry.
        /// </summary>
        string[] GetFilter(Daldevel.RemoteDesktopManager.DocumentConnectionType documentConnectionType, string connectionSubType);
        string[] GetFilter(Daldevel.RemoteDesktopManager.Business.Connection connection);
        string GetTypeID(Daldevel.RemoteDesktopManager.DocumentConnectionType connectionType, string connectionSubType);
        bool IsEmbeddedDataInAttachment(Daldevel.RemoteDesktopManager.Business.Connection connection);
        /// <summary>
        /// Returns a string for the prepared document. tempDocumentReadOnly defaults to true, so
        /// callers pass false when the prepared copy must be writable.
        /// </summary>
        string PrepareDocument(Daldevel.RemoteDesktopManager.Business.Connection connection, bool tempDocumentReadOnly = true);
        void SetReadOnlyStateOnOpen(Daldevel.RemoteDesktopManager.Business.Connection connection, string filename, Daldevel.RemoteDesktopManager.OpenConnectionMode openConnectionMode);
    }
    /// <summary>
    /// Helpers for user names that may carry a domain: test, add, get, trim and split.
    /// </summary>
    public interface IDomainService : IService
    {
        bool ContainsDomain(string username);
        string EnsureDomain(string userName, string domain);
        string GetDomain(string userName);
        string GetUserFullName(string domain, string username);
        /// <summary>
        /// Returns both parts through out parameters along with a bool; as with any out parameters
        /// they are assigned even on false, so act on the bool.
        /// </summary>
        bool SplitDomainAndUserName(string userName, out string splitUserName, out string splitDomain);
        string TrimDomain(string userName);
    }
    /// <summary>
    /// Read-only login result holding a token and a secret, or Canceled.
    /// </summary>
    public interface IDropBoxLoginResult
    {
        bool Canceled { get; }
        string Secret { get; }
        string Token { get; }
    }
    /// <summary>
    /// Exposes the key and secret as get-only strings, plus FixupPath, which takes a path and
    /// returns a string.
    /// </summary>
    public interface IDropBoxService : IService
    {
        string ApiKey { get; }
        string AppSecret { get; }
        string FixupPath(string path);
    }
    /// <summary>
    /// Besides Canceled and IsAllowed, it carries a passcode and an RDMSLoginInfo, so a caller has
    /// both the decision and the login data.
    /// </summary>
    public interface IDuoAuthenticationResult
    {
        bool Canceled { get; }
        bool IsAllowed { get; }
        Daldevel.RemoteDesktopManager.Business.Entities.RDMSLoginInfo LoginInfo { get; }
        string Passcode { get; }
    }
    /// <summary>
    /// Describes one open embedded connection: its entry, its tab index, its open mode, its start
    /// time and its title.
    /// </summary>
    public interface IEmbeddedConnectionConnected
    {
        Daldevel.RemoteDesktopManager.Business.Connection Connection { get; }
        bool HasEmbeddedView { get; }
        int TabPageIndex { get; }
        bool IsConnected { get; }
        Daldevel.RemoteDesktopManager.OpenConnectionMode OpenConnectionMode { get; }
        System.DateTime StartTime { get; }
        string Title { get; }
    }
    /// <summary>
    /// Tracks open embedded views and the dashboard. ConnectionCount and
    /// EmbeddedConnectionsConnected both report on the open connections.
    /// </summary>
    public interface IEmbeddedViewService : Daldevel.RemoteDesktopManager.Services.IService
    {
        int ConnectionCount { get; }
        Daldevel.RemoteDesktopManager.Business.Connection CurrentConnection { get; }
        Daldevel.RemoteDesktopManager.Services.IEmbeddedConnectionConnected[] EmbeddedConnectionsConnected { get; }
        bool IsDashboardCurrent { get; }
        void Close(Daldevel.RemoteDesktopManager.Forms.IForm childForm);
        void FocusDashboard();
        /// <summary>
        /// Gets an embedded view either from a Connection or from an EmbeddedConnectionResult; both
        /// overloads return IBaseEmbeddedView.
        /// </summary>
        Daldevel.RemoteDesktopManager.Managers.IBaseEmbeddedView GetEmbeddedView(Daldevel.RemoteDesktopManager.Business.Connection connection);
        Daldevel.RemoteDesktopManager.Managers.IBaseEmbeddedView GetEmbeddedView(Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult embeddedConnectionResult);
        bool HasOpenedConnections();
        void LoadRootDashboardHtml(bool doQuickLoad);
        void OpenReportViewer(Daldevel.RemoteDesktopManager.Business.ReportDescriptor descriptor, Daldevel.RemoteDesktopManager.Business.ReportResult reportResult, Daldevel.Drawing.Image image);
        void ReloadSessionTools();
        /// <summary>
        /// Tick takes no arguments and returns nothing, so any periodic work happens through the
        /// service's own state, as with the Tick on the data source service.
        /// </summary>
        void Tick();
        bool CanUnhideConnection(Daldevel.RemoteDesktopManager.Business.Connection connection);
    }
    /// <summary>
    /// Classifies and handles exceptions.
    /// </summary>
    public interface IErrorService : IService
    {
        /// <summary>
        /// The params messages array lets callers pass zero or more strings. AsException returns a
        /// T and IsException returns a bool for the same inputs.
        /// </summary>
        T AsException<T>(System.Exception exception, params string[] messages) where T : System.Exception;
        bool HandleError(System.Exception exception);
        bool IsException<T>(System.Exception exception, params string[] messages) where T : System.Exception;
        bool IsSqlConnectionTypeException(System.Exception exception);
        /// <summary>
        /// Because errorCodes is params, a call with no codes compiles. The result for an empty
        /// code list is not defined by this contract.
        /// </summary>
        bool IsSQLException(System.Exception exception, params int[] errorCodes);
    }
    /// <summary>
    /// Read-only export choices: file name, format version, inclusion flags and a MasterKey string.
    /// </summary>
    public interface IExportModeResult
    {
        bool Canceled { get; }
        bool ExcludeShortcuts { get; }
        Daldevel.RemoteDesktopManager.Business.RDMExportVersion ExportFileVersion { get; }
        string FileName { get; }
        bool IncludeCredentials { get; }
        bool IncludeSecurityGroups { get; }
        string MasterKey { get; }
        bool RemoveAllFolders { get; }
    }
    /// <summary>
    /// Carries the choices for extracting a credential: the new entry name and two bool options.
    /// </summary>
    public interface IExtractCredentialResult
    {
        bool ApplyToAllMatchingSession { get; }
        bool CreateCredentialInSameGroup { get; }
        string NewCredentialEntryName { get; }
    }
    /// <summary>
    /// Central source of application paths and file helpers. Most members are get-only path
    /// properties, and only RecordingDataDirectories is a sequence.
    /// </summary>
    public interface IFileService : IService
    {
        string ApplicationDataDirectory { get; }
        string ApplicationDirectory { get; }
        string ConnectionLogFileName { get; }
        string CurrentDataSourceDirectory { get; }
        string CurrentFavoriteFolderListFileName { get; }
        string CurrentMruFileName { get; }
        string CurrentOptionFileName { get; }
        string DbLogFileName { get; }
        string DefaultConfigurationFileName { get; }
        string DataSourceDefaultDirectory { get; }
        string ExecutablePath { get; }
        string ForbiddenPasswordFileName { get; }
        string LocalApplicationDirectory { get; }
        string LogDebugFileName { get; }
        string LogFileName { get; }
        string OfflineDataDirectory { get; }
        System.Collections.Generic.IEnumerable<string> RecordingDataDirectories { get; }
        string RepositoriesFileName { get; }
        string TempDirectory { get; }
        string GetDataSourceDirectory(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource);
        string GetDirectoryName(string path);
        string GetFileMD5Hash(string filename);
        string GetFileName(string path);
        /// <summary>
        /// Takes a byte count as a decimal, not a file name, so callers first read the file's
        /// length and pass that number.
        /// </summary>
        decimal GetFileSizeInMB(decimal bytes);
        string GetFullPath(string fileName);
        string GetImageNameFromDefaultDirectory(string filename);
        string GetMIMEType(string fileName);
        /// <summary>
        /// extension defaults to null and isMeta to false, so a plain call asks for the default
        /// offline file name of that data source.
        /// </summary>
        string GetOfflineFileName(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource connectionDataSource, string extension = null, bool isMeta = false);
        string[] GetOfflineDataFileNames();
        string ReplaceInvalidChars(string name);
        void WriteAllText(string fileName, string text);
        /// <summary>
        /// FileSystemWatcher implements IDisposable, so the code that receives the returned
        /// instance has a disposable object to release.
        /// </summary>
        System.IO.FileSystemWatcher CreateFileSystemWatcher();
    }
    /// <summary>
    /// Settable result with a Success flag and the refresh token obtained.
    /// </summary>
    public interface IGoogleDriveAuthenticationResult
    {
        string RefreshToken { get; set; }
        bool Success { get; set; }
    }
    public interface IGroupConnectionService : IService
    {
        /// <summary>
        /// The defaults list every group and load credentials into sessions. Pass
        /// showCredentialGroupOnly true or loadCredentialsInSessions false to narrow it.
        /// </summary>
        System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.Connection> GetConnectionGroupList(Daldevel.RemoteDesktopManager.Business.Connection[] connections, bool showCredentialGroupOnly = false, bool loadCredentialsInSessions = true);
        Daldevel.RemoteDesktopManager.Business.Connection[] GetAvailableGroups(Daldevel.RemoteDesktopManager.Business.Connection[] allConnections, Daldevel.RemoteDesktopManager.Business.Connection includeConnection);
        /// <summary>
        /// Splits a group name into Connection entries using the engine. allowNull and isFolder
        /// shape the result, and isFolder defaults to false.
        /// </summary>
        Daldevel.RemoteDesktopManager.Business.Connection[] SplitInGroupConnections(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, string groupName, bool allowNull, bool isFolder = false);
    }
    /// <summary>
    /// Builds HTML for exported entries. The Get methods return fragments as strings, and the Write
    /// methods append to the StringBuilder passed in, so callers can mix both.
    /// </summary>
    public interface IHtmlExportService : IService
    {
        string Export(System.Collections.Generic.List<Daldevel.RemoteDesktopManager.Business.Connection> connections, string title, Daldevel.RemoteDesktopManager.Business.HtmlExportParameters parameters);
        string GetLabelValueRow(string className, string labelValue);
        string GetImageFromConnection(Daldevel.RemoteDesktopManager.Business.Connection connection);
        /// <summary>
        /// Takes the export parameters with the data, so how protected content is rendered depends
        /// on those parameters, as it does for WriteRowPassword.
        /// </summary>
        string GetProtectedBlock(string data, Daldevel.RemoteDesktopManager.Business.HtmlExportParameters parameters);
        string GetRowLabel(string label, string className = "", string title = "");
        string GetRow(string label, string value, string icon = "", string action = "");
        string GetRowTable(string[] cols, string[][] rows, bool showWhenNoData = false);
        string GetRowValueDate(System.Nullable<System.DateTime> dateTime, bool longDateFormat = false);
        string GetRowValueHref(string href, string text = null, bool targetBlank = true, bool isEmail = false);
        string ToDateString(System.Nullable<System.DateTime> dateTime);
        void WriteItemContent(System.Text.StringBuilder section, string htmlStyleName, string imageStyleName, System.Text.StringBuilder div);
        void WriteItemContent(System.Text.StringBuilder sectionGeneral, string htmlStyleName, System.Text.StringBuilder div);
        void WriteItemContentEnd(System.Text.StringBuilder div);
        /// <summary>
        /// WriteItemContentStart and WriteItemContentEnd take the same div builder, so callers open
        /// and close an item around the rows they write into it.
        /// </summary>
        void WriteItemContentStart(string htmlStyleName, System.Text.StringBuilder div);
        /// <summary>
        /// skipEmpty defaults to true, so empty values normally produce no row. WriteRowDescription
        /// also has an htmlEncode flag that defaults to true.
        /// </summary>
        void WriteRow(string className, string label, string value, System.Text.StringBuilder body, bool skipEmpty = true);
        void WriteRowDate(string className, string label, System.Nullable<System.DateTime> date, System.Text.StringBuilder body, bool longDateFormat = false);
        void WriteRowDescription(string className, string label, string value, System.Text.StringBuilder body, bool skipEmpty = true, bool htmlEncode = true);
        void WriteRowHref(string className, string label, string href, System.Text.StringBuilder body, string svgName = "", Daldevel.RemoteDesktopManager.Managers.ImagePaletteType palette = Daldevel.RemoteDesktopManager.Managers.ImagePaletteType.Default);
        /// <summary>
        /// allowRevealPassword defaults to false, so a caller must opt in explicitly to allow
        /// revealing the password.
        /// </summary>
        void WriteRowPassword(string className, string label, string value, Daldevel.RemoteDesktopManager.Business.HtmlExportParameters parameters, System.Text.StringBuilder body, bool allowRevealPassword = false);
        void WriteRowPhone(string className, string label, string phone, System.Text.StringBuilder body);
        void WriteRowSkype(string className, string label, string phoneOrUsername, System.Text.StringBuilder body);
        void WriteRowTags(string className, string label, System.Collections.Generic.IEnumerable<string> ilist, System.Text.StringBuilder body);
        void WriteTitleSection(string title, string subTitle, string image, System.Text.StringBuilder body);
    }
    /// <summary>
    /// Image lists and image lookups for entries. GetDefaultLargeImage and GetDefaultSmallImage
    /// each have eight overloads, one per type enum, chosen at compile time by the enum type
    /// passed.
    /// </summary>
    public interface IImageService : Daldevel.RemoteDesktopManager.Services.IService
    {
        Core.Graphics.ImageList LargeImageList { get; }
        int RunningImageIndex { get; }
        Core.Graphics.ImageList SmallImageList { get; }
        Daldevel.Drawing.Color GetColorFromImageName(string imageName);
        Daldevel.Drawing.Image GetDefaultLargeImage(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
        Daldevel.Drawing.Image GetDefaultLargeImage(Daldevel.RemoteDesktopManager.ContactConnectionType connectionType, string connectionSubType);
        Daldevel.Drawing.Image GetDefaultLargeImage(Daldevel.RemoteDesktopManager.DataEntryConnectionType connectionType, string connectionSubType);
        Daldevel.Drawing.Image GetDefaultLargeImage(Daldevel.RemoteDesktopManager.GroupConnectionType connectionType, string connectionSubType);
        Daldevel.Drawing.Image GetDefaultLargeImage(Daldevel.RemoteDesktopManager.CredentialResolverConnectionType connectionType, string connectionSubType);
        Daldevel.Drawing.Image GetDefaultLargeImage(Daldevel.RemoteDesktopManager.SessionToolConnectionType connectionType, string connectionSubType);
        Daldevel.Drawing.Image GetDefaultLargeImage(Daldevel.RemoteDesktopManager.DocumentConnectionType connectionType, string connectionSubType);
        Daldevel.Drawing.Image GetDefaultLargeImage(Daldevel.RemoteDesktopManager.VPNApplication connectionType, string connectionSubType);
        Daldevel.Drawing.Image GetDefaultSmallImage(Daldevel.RemoteDesktopManager.ConnectionType connectionType, string connectionSubType);
        Daldevel.Drawing.Image GetDefaultSmallImage(Daldevel.RemoteDesktopManager.ContactConnectionType connectionType, string connectionSubType);
        Daldevel.Drawing.Image GetDefaultSmallImage(Daldevel.RemoteDesktopManager.DataEntryConnectionType connectionType, string connectionSubType);
        Daldevel.Drawing.Image GetDefaultSmallImage(Daldevel.RemoteDesktopManager.DocumentConnectionType connectionType, string connectionSubType);
        Daldevel.Drawing.Image GetDefaultSmallImage(Daldevel.RemoteDesktopManager.GroupConnectionType connectionType, string connectionSubType);
        Daldevel.Drawing.Image GetDefaultSmallImage(Daldevel.RemoteDesktopManager.CredentialResolverConnectionType connectionType, string connectionSubType);
        Daldevel.Drawing.Image GetDefaultSmallImage(Daldevel.RemoteDesktopManager.SessionToolConnectionType connectionType, string connectionSubType);
        Daldevel.Drawing.Image GetDefaultSmallImage(Daldevel.RemoteDesktopManager.VPNApplication connectionType, string connectionSubType);
        /// <summary>
        /// The caller supplies a defaultImage as the fallback for the favicon lookup. The timeout
        /// parameter defaults to 2000.
        /// </summary>
        Daldevel.Drawing.Image GetFavicon(string website, Daldevel.Drawing.Image defaultImage, int timeout = 2000);
        Daldevel.Drawing.Image GetImage(string fileName, int defaultWidth);
        Daldevel.Drawing.Image GetImageByConnectionID(string connectionID);
        byte[] GetImageBytes(Daldevel.Drawing.Image image);
        /// <summary>
        /// Returns an index into the image lists; selected defaults to false. GetLargeImage and
        /// GetSmallImage accept either such an index or a Connection.
        /// </summary>
        int GetImageIndex(Daldevel.RemoteDesktopManager.Business.Connection connection, bool selected = false);
        Daldevel.Drawing.Image GetLargeImage(Daldevel.RemoteDesktopManager.Business.Connection connection);
        Daldevel.Drawing.Image GetLargeImage(int index);
        Daldevel.Drawing.Image GetSmallImage(Daldevel.RemoteDesktopManager.Business.Connection connection);
        Daldevel.Drawing.Image GetSmallImage(int index);
        bool IsDefaultColoredImage(Daldevel.RemoteDesktopManager.Business.Connection connection);
        void LoadConnectionImages();
    }
    /// <summary>
    /// Image helpers for dimensions, byte decoding, base64 encoding and resizing.
    /// </summary>
    public interface IImageUtilsService : Daldevel.RemoteDesktopManager.Services.IService
    {
        /// <summary>
        /// Returns width and height through out parameters instead of a size object.
        /// </summary>
        void GetImageDimensions(Daldevel.Drawing.Image image, out int width, out int height);
        Daldevel.Drawing.Image GetImageFromBytes(byte[] bytes);
        /// <summary>
        /// Takes a Daldevel.Drawing.Image together with a System.Drawing.Imaging.ImageFormat, so
        /// callers mix the two imaging namespaces here.
        /// </summary>
        string ImageToBase64(Daldevel.Drawing.Image image, System.Drawing.Imaging.ImageFormat format);
        Daldevel.Drawing.Image ResizeImage(Daldevel.Drawing.Image srcImage, int newWidth, int newHeight);
    }
}
