using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The connection log of the local data source, kept in its SQLite file: a row for each session opened (who, when, the
    /// open comment), completed when the session closes.
    /// </summary>
    public class SQLiteLogSubDataSource : LogSubDataSource
    {
        #region Properties
        public override bool IsSupported => true;

        private SQLiteConnectionDataSource SQLite => (SQLiteConnectionDataSource)this.DataSource;
        #endregion

        #region Methods
        public override ConnectionLogEntity[] GetLog(LogFilter filter)
        {
            return this.Read(filter?.ConnectionID)
                .Where(log => filter?.StartDate == null || log.StartDateTime >= filter.StartDate)
                .Where(log => filter?.EndDate == null || log.StartDateTime <= filter.EndDate)
                .Where(log => string.IsNullOrEmpty(filter?.Message) || (log.Message ?? string.Empty).IndexOf(filter.Message, StringComparison.CurrentCultureIgnoreCase) >= 0)
                .Where(log => string.IsNullOrEmpty(filter?.LoggedUserName) || string.Equals(log.LoggedUserName, filter.LoggedUserName, StringComparison.OrdinalIgnoreCase))
                .ToArray();
        }

        public override ConnectionLogEntity[] GetOpenedConnectionInfo(Guid connectionID)
        {
            return this.Read(connectionID).Where(log => log.EndDateTime == null).ToArray();
        }

        public override ConnectionLogEntity[] GetOpenedConnections()
        {
            return this.Read(null).Where(log => log.EndDateTime == null).ToArray();
        }

        /// <summary>
        /// Completes the row of the session: when it ended, how long it lasted, the closing comment.
        /// </summary>
        public override void LogConnectionClosed(LogConnectionClosedInfo log)
        {
            if (!Guid.TryParse(log?.ResultID, out Guid id))
            {
                return;
            }

            ConnectionLogEntity entity = this.Read(log.Connection?.ID).FirstOrDefault(e => e.ID == id);
            if (entity == null)
            {
                return;
            }

            entity.EndDateTime = log.EndDateTime;
            entity.EndDateTimeUTC = log.EndDateTimeUtc;
            entity.ActiveTime = TimeSpan.FromSeconds(log.ActiveTime);
            entity.ClosePrompt = log.ClosePrompt;
            this.Write(entity);
        }

        protected override void InsertLog(LogConnectionOpenedInfo info)
        {
            ConnectionLogEntity entity = info.ToConnectionLogEntity();
            entity.LoggedUserName = Environment.UserName;
            entity.MachineName = Environment.MachineName;
            entity.CreationDate = DateTime.Now;
            this.Write(entity);
        }

        private IEnumerable<ConnectionLogEntity> Read(Guid? connectionID)
        {
            var logs = new List<ConnectionLogEntity>();
            using (var command = this.SQLite.CreateCommand("SELECT Data FROM ConnectionLog WHERE @ConnectionID IS NULL OR ConnectionID = @ConnectionID ORDER BY StartDateTime DESC"))
            {
                command.Parameters.AddWithValue("@ConnectionID", connectionID?.ToString());
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        logs.Add(JsonConvert.DeserializeObject<ConnectionLogEntity>(reader.GetString(0)));
                    }
                }
            }

            return logs;
        }

        private void Write(ConnectionLogEntity entity)
        {
            using (var command = this.SQLite.CreateCommand("INSERT OR REPLACE INTO ConnectionLog (ID, ConnectionID, StartDateTime, Data) VALUES (@ID, @ConnectionID, @StartDateTime, @Data)"))
            {
                command.Parameters.AddWithValue("@ID", entity.ID.ToString());
                command.Parameters.AddWithValue("@ConnectionID", entity.ConnectionID?.ToString());
                command.Parameters.AddWithValue("@StartDateTime", (entity.StartDateTimeUTC ?? DateTime.UtcNow).ToString("o"));
                command.Parameters.AddWithValue("@Data", JsonConvert.SerializeObject(entity));
                command.ExecuteNonQuery();
            }
        }
        #endregion
    }
}
