using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Mono.Data.Sqlite;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The local data source: entries kept in an SQLite file, one row an entry, the entry as XML.
    /// </summary>
    [Serializable]
    public class SQLiteConnectionDataSource : BaseConnectionDataSource
    {
        #region Constants
        private const string CreateTables = "CREATE TABLE IF NOT EXISTS Connections (ID TEXT PRIMARY KEY, Data TEXT NOT NULL, ModifiedOn TEXT NOT NULL);"
            + "CREATE TABLE IF NOT EXISTS DataSourceSettings (ID INTEGER PRIMARY KEY CHECK (ID = 1), Data TEXT NOT NULL);"
            + "CREATE TABLE IF NOT EXISTS ConnectionLog (ID TEXT PRIMARY KEY, ConnectionID TEXT, StartDateTime TEXT NOT NULL, Data TEXT NOT NULL);";
        #endregion

        #region Members
        private static readonly XmlSerializer ConnectionSerializer = new XmlSerializer(typeof(Connection));
        private static readonly XmlSerializer SettingsSerializer = new XmlSerializer(typeof(DataSourceSettings));

        /// <summary>
        /// The files whose tables this process has already created.
        /// </summary>
        private static readonly HashSet<string> CreatedDatabases = new HashSet<string>();
        #endregion

        #region Properties
        public string Database { get; set; }

        /// <summary>
        /// The database file's path with its environment variables and "~" replaced.
        /// </summary>
        [XmlIgnore]
        public string DatabasePathExpanded
        {
            get
            {
                string path = Environment.ExpandEnvironmentVariables(this.Database ?? string.Empty);
                if (path == "~" || path.StartsWith("~/", StringComparison.Ordinal))
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + path.Substring(1);
                }

                return path;
            }
        }

        public override DataSourceType DataSourceType => DataSourceType.SQLite;
        #endregion

        #region Methods
        public override bool DeleteConnection(Connection connection)
        {
            using (var command = this.CreateCommand("DELETE FROM Connections WHERE ID = @ID"))
            {
                command.Parameters.AddWithValue("@ID", connection.ID.ToString());
                return command.ExecuteNonQuery() > 0;
            }
        }

        public override Connection[] GetConnections()
        {
            var connections = new List<Connection>();
            using (var command = this.CreateCommand("SELECT Data FROM Connections"))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    using (var text = new StringReader(reader.GetString(0)))
                    {
                        connections.Add((Connection)ConnectionSerializer.Deserialize(text));
                    }
                }
            }

            return connections.ToArray();
        }

        public override DataSourceSettings GetDataSourceSettings()
        {
            using (var command = this.CreateCommand("SELECT Data FROM DataSourceSettings WHERE ID = 1"))
            {
                var data = command.ExecuteScalar() as string;
                if (data == null)
                {
                    return new DataSourceSettings();
                }

                using (var text = new StringReader(data))
                {
                    return (DataSourceSettings)SettingsSerializer.Deserialize(text);
                }
            }
        }

        public override bool? SaveConnection(Connection connection)
        {
            using (var command = this.CreateCommand("INSERT OR REPLACE INTO Connections (ID, Data, ModifiedOn) VALUES (@ID, @Data, @ModifiedOn)"))
            {
                command.Parameters.AddWithValue("@ID", connection.ID.ToString());
                command.Parameters.AddWithValue("@Data", Serialize(ConnectionSerializer, connection));
                command.Parameters.AddWithValue("@ModifiedOn", DateTime.UtcNow.ToString("o"));
                return command.ExecuteNonQuery() > 0;
            }
        }

        public override void SaveDataSourceSettings(DataSourceSettings settings)
        {
            using (var command = this.CreateCommand("INSERT OR REPLACE INTO DataSourceSettings (ID, Data) VALUES (1, @Data)"))
            {
                command.Parameters.AddWithValue("@Data", Serialize(SettingsSerializer, settings));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The security of the local file: no users, the one who opens it is its administrator.
        /// </summary>
        protected override SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new SQLiteSecuritySubDataSource();
        }

        protected override LogSubDataSource CreateLogSubDataSource()
        {
            return new SQLiteLogSubDataSource { DataSource = this };
        }

        private static string Serialize(XmlSerializer serializer, object value)
        {
            using (var text = new StringWriter())
            {
                serializer.Serialize(text, value);
                return text.ToString();
            }
        }

        /// <summary>
        /// A command on an open connection to the file, created with its tables on first use; disposing the command closes the connection.
        /// </summary>
        internal SqliteCommand CreateCommand(string sql)
        {
            var database = this.DatabasePathExpanded;
            var directory = Path.GetDirectoryName(database);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            bool createTables;
            lock (CreatedDatabases)
            {
                createTables = !File.Exists(database) || !CreatedDatabases.Contains(database);
                CreatedDatabases.Add(database);
            }

            var connection = new SqliteConnection($"Data Source={database};Version=3");
            connection.Open();
            if (createTables)
            {
                using (var create = new SqliteCommand(CreateTables, connection))
                {
                    create.ExecuteNonQuery();
                }
            }

            var command = new SqliteCommand(sql, connection);
            command.Disposed += (sender, e) => connection.Dispose();
            return command;
        }
        #endregion
    }
}
