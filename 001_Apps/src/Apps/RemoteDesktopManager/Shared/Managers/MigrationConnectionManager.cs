using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers.Migrate;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

// ReSharper disable CheckNamespace

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class MigrationConnectionManager
    {
        private static readonly List<MigrateConnectionAction> actions = new List<MigrateConnectionAction>();

        [NotNull]
        public static MigrateConnectionAction[] Actions => actions.ToArray();

        static MigrationConnectionManager()
        {
            actions.Add(new MigrateConnectionAction());
            actions.Add(new MigrateLegacyConnectionAction());
            actions.Add(new MigrateRtfSecureNoteAction());
            actions.Add(new MigrateWalletAction());
            actions.Add(new MigrateAlarmAndCustomAction());
            actions.Add(new MigrateIntegratedSessionAddOnsAction());
            actions.Add(new MigrateIntegratedOfficeDocumentAddOnsAction());
            actions.Add(new MigrateEntryOTPSettingsAction());
            actions.Add(new MigrateSecretServerSOAPAction());
        }

        public static void MigrateConnection(ConnectionEngine engine, [CanBeNull] Connection connection)
        {
            if (connection == null) return;
            if (!SecurityManager.IsAdministrator) return;

            bool hasChanged;

            hasChanged = DoMigrate(connection);

            connection.Children.ForEach(child =>
            {
                hasChanged = DoMigrate(child) || hasChanged;
                hasChanged = DoMigrateChild(child) || hasChanged;
            });

            if (hasChanged)
            {
                if (engine?.DataSource != null)
                {
                    ConnectionManager.SaveConnection(engine.DataSource, connection, null, ConnectionDataSourceDestination.BaseConnectionDataSourceRootOnly, true, false);
                }
            }
        }

        public static bool MigrateDataSource(ConnectionEngine engine)
        {
            BaseConnectionDataSource dataSource = engine.DataSource;
            Connection root = engine.RootConnection;
            Connection[] _ = engine.Connections;

            if (!SecurityManager.IsAdministrator ||
                !ConnectionManager.IsReady || 
                OfflineManager.IsOffline ||
                dataSource.IsReadOnly ||
                !dataSource.CanMigrateDataSource() ||
                RepositoryManager.IsNoneRepositoryCurrent ||
                RegistrationManager.IsLimitedMode)
            {
                return false;
            }

            int dataVersion = 1;
            if (root == null)
            {
                if (dataSource.PrivateVaultMode)
                {
                    root = Connection.CreateRoot(engine.RepositoryID.ToGuid());
                    root.RepositoryID = engine.RepositoryID;
                    root.IsPrivate = true;
                    engine.SaveRoot(root);
                }
                else
                {
                    LogManager.LogDebug("Migrating data - root is null");
                }
            }
            else
            {
                dataVersion = root.Root.DataVersion;
            }

            if (dataVersion >= actions.Count)
            {
                LogManager.LogDebug("Migrating data - up to date");
                return false;
            }

            using (DebugStopwatchManager.Create("MigrateDataSource: version 1." + dataVersion, true))
                return ShowMigrationProgressDialog(engine, dataVersion);
        }

        private static bool ShowMigrationProgressDialog(ConnectionEngine engine, int dataVersion)
        {

            BaseConnectionDataSource dataSource = engine.DataSource;
            Connection root = engine.RootConnection;
            Connection[] connections = engine.Connections;

            bool hasChanged = false;
            UIService.ShowWaitProgress(string.Format(MsgResources.MigratingDataContentToVersionX, 1), actions.Count - 1,
                progressWindow =>
                {
                    try
                    {
                        for (int i = dataVersion + 1; i <= actions.Count; i++)
                        {
                            progressWindow?.SetProgress(i);

                            string update = $"1.{i}";

                            LogManager.LogDebug(string.Format(MsgResources.MigratingDataContentToVersionX, update));
                            dataSource.BeginBatch();

                            try
                            {
                                hasChanged = actions[i - 1].Migrate(engine, connections) || hasChanged;

                                if (root != null)
                                {
                                    root.Root.DataVersion = i;
                                    dataSource.Engine.SaveRoot(root);
                                    LogManager.LogDebug($"Migrating data - saving root");
                                }
                            }
                            finally
                            {
                                dataSource.EndBatch();
                            }
                        }
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        LogManager.LogDebug(ex, false, true);
                        hasChanged = false;
                    }
                    catch (IOException ex)
                    {
                        LogManager.LogDebug(ex, false, true);
                        hasChanged = false;
                    }
                });
            return hasChanged;
        }

        internal static void MigrateInDevelopment(Connection[] connections, [CanBeNull] MigrateConnectionAction migrate)
        {
            if (migrate == null) return;
            migrate.Migrate(null, connections);
        }

        private static bool DoMigrate(Connection connection)
        {
            bool hasChanged = false;
            foreach (MigrateConnectionAction action in actions)
            {
                if (action.Migrate(connection))
                {
                    hasChanged = true;
                }
            }

            return hasChanged;
        }

        private static bool DoMigrateChild(Connection child)
        {
            if (child != null && child.Group != string.Empty)
            {
                child.Group = string.Empty;
                return true;
            }

            return false;
        }
    }
}
