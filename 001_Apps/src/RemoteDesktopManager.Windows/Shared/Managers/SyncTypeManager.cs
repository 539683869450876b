using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Managers
{
    static public class SyncTypeManager
    {
        private static readonly List<SyncTypeDescriptor> descriptors = new List<SyncTypeDescriptor>();
        private static readonly List<KeyValuePair<Guid, DateTime>> lastSynchronizationDates = new List<KeyValuePair<Guid, DateTime>>();
        private static int forceRefreshTickCount = 0;

        private static Connection[] syncConnections  = new Connection[0];
        private static bool synched = false;
        private static int tickCount = 0;

        public static SyncTypeDescriptor[] Descriptors => descriptors.ToArray();

        public static bool Disabled { get; set; }

        public static bool Running { get; private set; }

        public static int RunningSynchronizerCount { get; set; }

        public static Connection[] SyncConnections
        {
            get => syncConnections ?? new Connection[0];
            private set => syncConnections = value;
        }

        public static void Synchronize(Connection connection)
        {
            if (!RegistrationManager.IsEnterpriseEdition)
            {
                RegistrationManager.ShowFeatureNotSupported(MsgResources.SynchronizationIsOnlySupportedInTheEnterpriseEdition);
                return;
            }

            if (!SecurityManager.IsAdministrator && !ConnectionManager.DataSourceSettings.EnableSynchronizationByNonAdministrators)
            {
                UIService.ShowErrorMessage(MsgResources.SynchronizationCanOnlyBeStartedByAnAdministrator);
                return;
            }

            if (!SecurityRoleManager.CanExecute(connection, false))
            {
                switch (TemporaryAccessManager.ValidateTemporaryAccess(connection, AccessRequestAction.Sync, true))
                {
                    case TemporaryAccessResult.Allowed:
                        break;
                    case TemporaryAccessResult.Refused:
                        UIService.ShowErrorMessage(MsgResources.UnableToExecuteAction);
                        return;
                    case TemporaryAccessResult.Pending:
                        return;
                }
            }

            if (OfflineManager.IsOffline)
            {
                return;
            }

            var result = new SyncConnectionResult(SyncTaskCountMode.CountOnly, ConnectionManager.DataSourceID, RepositoryManager.RepositoryID);

            Task task = new Task(() =>
            {
                UIService.ShowWaitProgress(MsgResources.Synchronizing, () => DoSynchronize(result, connection, true));
            });

            task.ContinueWith((t) =>
            {
                SyncConnectionLog log = ProcessResult(result, connection.IsPrivate);

                if (AutoOpenManager.CloseOnDisconnnect && EmbeddedViewService.ConnectionCount == 0)
                {
                    UIService.ExitApplication();
                }

                if (log == null)
                    return;

                if (string.IsNullOrEmpty(log.Message))
                {
                    if (!connection.Sync.IsSilent)
                        UIService.ShowMessage(MsgResources.NoNewComputerFound);

                    return;
                }
                
                if (connection.Sync.IsSilent) 
                    return;
                
                UIService.ShowMessage(log.Message);
            });
            task.Start();
        }

        static SyncTypeManager()
        {
            SyncConnections = new Connection[0];
            Load();
        }

        public static void Clear()
        {
            SyncConnections = new Connection[0];
        }

        public static SyncTypeDescriptor Find(Connection connection)
        {
            if (connection == null || connection.ConnectionType != ConnectionType.Sync)
                return null;

            foreach (SyncTypeDescriptor d in descriptors)
            {
                if (d.ConnectionType == connection.Sync.SyncType && d.SubType.NullToEmpty().ToUpper() == connection.Document.ConnectionSubType.NullToEmpty().ToUpper())
                    return d;
            }

            return null;
        }

        public static SyncTypeDescriptor Find(SyncConnectionType connectionType, string connectionSubType)
        {
            foreach (SyncTypeDescriptor d in descriptors)
            {
                if (d.ConnectionType == connectionType && d.SubType.NullToEmpty().ToUpper() == connectionSubType.NullToEmpty().ToUpper())
                    return d;
            }

            return null;
        }

        public static System.Timers.Timer TimerForceRefresh { get; set; }

        private static void TimerForceRefresh_Tick(object sender, EventArgs e)
        {
            if (!OptionManager.Options.SynchronizerForceAutomaticRefresh)
            {
                forceRefreshTickCount = 0;
                return;
            }

            forceRefreshTickCount++;

            if (forceRefreshTickCount >= (OptionManager.Options.SynchronizerAutomaticRefreshTimer * 60))
            {
                forceRefreshTickCount = 0;
                SynchronizeAll();
            }
        }

        private static void Load()
        {
            TimerForceRefresh = new System.Timers.Timer();
            TimerForceRefresh.Interval = 1000;
            TimerForceRefresh.Elapsed += TimerForceRefresh_Tick;
            TimerForceRefresh.Start();

            descriptors.Add(new EC2SyncDescriptor());
        }

        public static void Reset()
        {
            synched = false;
            tickCount = 0;
            forceRefreshTickCount = 0;
        }

        public static void SetSynchronizers(List<Connection> list)
        {
            SyncConnections = new Connection[0];

            if (list == null)
                return;

            try
            {
                SyncConnections = list.Where(c => c.ConnectionType == ConnectionType.Sync).ToArray();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        public static void SynchronizeAll()
        {
            if (Disabled)
                return;

            if (!SecurityManager.IsAdministrator && !ConnectionManager.DataSourceSettings.EnableSynchronizationByNonAdministrators)
                return;

            if (!RegistrationManager.IsEnterpriseEdition)
            {
                return;
            }

            if (OfflineManager.IsOffline)
            {
                return;
            }

            Connection[] localSynchronizerConnections = SyncConnections.ToArray();

            if (localSynchronizerConnections.Length == 0)
                return;

            Connection[] syncArray = new Connection[localSynchronizerConnections.Length];

            for (int i = 0; i < syncArray.Length; i++)
                syncArray[i] = localSynchronizerConnections[i].Clone();

            Task.Factory.StartNew(() =>
            {
                string dataSourceID = ConnectionManager.DataSourceID;
                string repositoryID = RepositoryManager.RepositoryID;
                bool refresh = false;

                Running = true;

                try
                {
                    foreach (Connection result in syncArray)
                    {
                        if (Disabled) return;

                        if (!SecurityRoleManager.CanExecute(result, false))
                        {
                            if (!refresh)
                            {
                                TemporaryAccessManager.RefreshCache();
                                refresh = true;
                            }

                            if (TemporaryAccessManager.ValidateTemporaryAccess(result, AccessRequestAction.Sync, false) != TemporaryAccessResult.Allowed)
                                continue;
                        }

                        if (result.Sync.AutomaticSync && result.VPN.Mode != VPNMode.None)
                        {
                            ThreadManager.Invoke(() =>
                            {
                                VPNManager.OpenVPN(result, null);
                            });
                        }

                        var syncResult = new SyncConnectionResult(SyncTaskCountMode.CountOnly, dataSourceID, repositoryID);
                        DoSynchronize(syncResult, result, false);
                        ProcessResult(syncResult, result.IsPrivate);
                    }
                }
                finally
                {
                    Running = false;
                }
            });
        }

        public static void Tick()
        {
            tickCount++;

            if (tickCount > 30)
            {
                tickCount = 0;
                
                if (!synched)
                {
                    synched = true;
                    SynchronizeAll();
                }
            }
        }

        private static void DoSynchronize(SyncConnectionResult result, Connection connection, bool force)
        {
            if (connection == null) return;
            if (!OptionManager.Options.SynchronizerEnableExecution) return;

            if (!force && !connection.Sync.AutomaticSync)
                return;
                
            SyncTypeDescriptor descriptor = Find(connection.Sync.SyncType, connection.Sync.ConnectionSubType);

            if (descriptor == null) return;

            RunningSynchronizerCount++;

            try
            {
                SetLastSychronizationDate(connection);

                descriptor.Sync(result, connection);
            }
            finally
            {
                RunningSynchronizerCount--;
            }
        }

        [CanBeNull]
        public static SyncConnectionLog ProcessResult(SyncConnectionResult result, bool isPrivate)
        {

            BaseConnectionDataSource datasource;

            if (result.TaskCount != result.CompletedTaskCount || result.Actions.Length == 0 || !RepositoryManager.IsCurrentRepository(result.DataSourceId, result.RepositoryId))
                return null;

            if (!isPrivate)
            {
                datasource = ConnectionManager.DataSource;
            }
            else
            {
                datasource = PrivateConnectionManager.PrivateDataSource;
            }

            var log = new SyncConnectionLog();
            ThreadManager.Invoke(() =>
            {

                datasource.BeginBatch();

                try
                {
                    foreach (SyncConnectionAction action in result.Actions)
                    {
                        foreach (Connection con in action.DeletedConnections)
                        {
                            if (con.Parent == null)
                            {
                                ConnectionManager.DeleteConnection(datasource, con, ConnectionDataSourceDestination.DataSourceOnly);
                            }
                            else
                            {
                                Connection parent = con.Parent;
                                parent.RemoveChild(con);
                                ConnectionManager.SaveConnection(datasource, parent, null, 
                                    isPrivate ? ConnectionDataSourceDestination.BaseConnectionDataSourcePrivateOnly : ConnectionDataSourceDestination.BaseConnectionDataSourceRootOnly, 
                                    true, false);
                            }

                            string message = string.Format(BusinessResources.LogMessage_SyncDeletedConnectionX, con.NameExpanded);
                            LogManager.LogConnectionInformation(new LogConnectionInformationInfo(action.Source, ConnectionManager.DataSourceID, action.Source.RepositoryID, message), true);
                            log.AddMessage(message);
                        }

                        foreach (Connection con in action.MovedConnections)
                        {
                            Connection parent = con.Parent;

                            if (parent != null)
                            {
                                ActionService.UnParentSubConnections((new[] { con }).ToArray());
                                parent.RemoveChild(con);
                                ConnectionManager.SaveConnection(datasource, parent, null,
                                    isPrivate ? ConnectionDataSourceDestination.BaseConnectionDataSourcePrivateOnly : ConnectionDataSourceDestination.BaseConnectionDataSourceRootOnly,
                                    true, false);
                            }

                            string group = string.Empty;
                            if (con.ConnectionType == ConnectionType.Group)
                            {
                                group = action.Source.Sync.EntryMismatchDestinationGroup + @"\" + con.Group;
                            }
                            else
                            {
                                foreach (string s in con.Groups)
                                {
                                    if (string.IsNullOrEmpty(group))
                                    {
                                        group = action.Source.Sync.EntryMismatchDestinationGroup + @"\" + s;
                                    }
                                    else
                                    {
                                        group = group + @";" + action.Source.Sync.EntryMismatchDestinationGroup + @"\" + s;
                                    }
                                }
                            }

                            con.Group = group;
                            con.CreationSource = string.Empty;
                            ConnectionManager.SaveConnection(datasource, con, null,
                                    isPrivate ? ConnectionDataSourceDestination.BaseConnectionDataSourcePrivateOnly : ConnectionDataSourceDestination.BaseConnectionDataSourceRootOnly,
                                    true, false);

                            string message = string.Format(string.Format(BusinessResources.LogMessage_SyncMovedConnectionXToY, con.NameExpanded, action.Source.Sync.EntryMismatchDestinationGroup), con.NameExpanded);
                            LogManager.LogConnectionInformation(new LogConnectionInformationInfo(action.Source, ConnectionManager.DataSourceID, action.Source.RepositoryID, message), true);
                            log.AddMessage(message);
                        }

                        foreach (Connection con in action.ExpiredConnections)
                        {
                            con.CreationSource = string.Empty;
                            con.Status = @"{7B926104-9C7E-4c91-BDAC-DFCCC36B8D70}";
                            con.StatusMessage = string.IsNullOrEmpty(action.Source.Sync.EntryMismatchExpirationMessage)
                                ? MsgResources.ThisEntryIsExpired
                                : action.Source.Sync.EntryMismatchExpirationMessage;

                            ConnectionManager.SaveConnection(datasource, con, null,
                                isPrivate ? ConnectionDataSourceDestination.BaseConnectionDataSourcePrivateOnly : ConnectionDataSourceDestination.BaseConnectionDataSourceRootOnly,
                                true, false);
                            string message = string.Format(BusinessResources.LogMessage_SyncExpiredConnectionX, con.NameExpanded);
                            LogManager.LogConnectionInformation(new LogConnectionInformationInfo(action.Source, ConnectionManager.DataSourceID, action.Source.RepositoryID, message), true);
                            log.AddMessage(message);
                        }

                        foreach (Connection con in action.UpdatedConnections)
                        {
                            ConnectionManager.SaveConnection(datasource, con, null,
                                isPrivate ? ConnectionDataSourceDestination.BaseConnectionDataSourcePrivateOnly : ConnectionDataSourceDestination.BaseConnectionDataSourceRootOnly,
                                true, false);
                            string message = string.Format(BusinessResources.LogMessage_SyncUpdatedConnectionX, con.NameExpanded);
                            LogManager.LogConnectionInformation(new LogConnectionInformationInfo(action.Source, ConnectionManager.DataSourceID, action.Source.RepositoryID, message), true);
                            log.AddMessage(message);
                        }



                        foreach (Connection c in action.NewConnections)
                        {
                            if (c.ConnectionType == ConnectionType.Group && GroupConnectionTypeManager.IsDuplicate(c, false, true))
                                continue;

                            ConnectionManager.SaveConnection(datasource, c, null,
                                    isPrivate ? ConnectionDataSourceDestination.BaseConnectionDataSourcePrivateOnly : ConnectionDataSourceDestination.BaseConnectionDataSourceRootOnly,
                                    true, false);
                            string message = string.Format(BusinessResources.LogMessage_SyncAddedConnectionX, c.NameExpanded);
                            LogManager.LogConnectionInformation(new LogConnectionInformationInfo(action.Source, ConnectionManager.DataSourceID, action.Source.RepositoryID, message), true);
                            log.AddMessage(message);
                        }
                    }
                }
                finally
                {
                    datasource.EndBatch();

                    if (result.Actions.Length > 0 && result.Actions[0].Source != null)
                    {
                        VPNConnection vpn = result.Actions[0].Source.VPN;
                        bool close = vpn != null &&
                                       vpn.CloseMode == VPNCloseMode.Automatic &&
                                       vpn.Mode != VPNMode.None;
                        bool force = false;

                        if (vpn != null && vpn.CloseMode == VPNCloseMode.Manually && vpn.Mode != VPNMode.None)
                        {
                            close = UIService.ShowConfirmationMessage(string.Format(MsgResources.ConfirmCloseVPN, result.Actions[0].Source.VPN.VPNName));
                            if (close)
                                force = true;
                        }

                        if (close)
                        {
                            VPNManager.CloseVPN(result.Actions[0].Source, force);
                        }
                    }
                }

                UIService.RefreshView();
            }, false);

            return log;
        }


        private static void SetLastSychronizationDate(Connection connection)
        {
            foreach (Connection con in SyncConnections)
            {
                if (con.ID != connection.ID)
                    continue;


                if (lastSynchronizationDates.Any(c => c.Key == connection.ID))
                {
                    lastSynchronizationDates.Remove(lastSynchronizationDates.FirstOrDefault(c => c.Key == connection.ID));
                }

                lastSynchronizationDates.Add(new KeyValuePair<Guid, DateTime>(connection.ID, DateTime.Now));
            }
        }

        public static DateTime? GetLastSynchronizationDate(Guid connectionId)
        {
            foreach (var action in lastSynchronizationDates)
            {
                if (action.Key != connectionId)
                    continue;

                return action.Value;
            }

            return null;
        }

        public static string GetTypeID(SyncConnectionType connectionType, string connectionSubType)
        {
            if (string.IsNullOrEmpty(connectionSubType))
                return "Sync" + connectionType;

            return "Sync" + connectionType + connectionSubType;
        }
    }
}
