using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The check-outs and edit locks held on the entries of a data source.
    /// </summary>
    public class StateSubDataSource : SubDataSource
    {
        #region Fields
        private readonly List<ConnectionStateInformationDetail> states = new List<ConnectionStateInformationDetail>();
        #endregion

        #region Properties
        public virtual bool IsSupported => this.DataSource != null && this.DataSource.IsAdvancedDataSource;
        #endregion

        #region Methods
        public virtual bool CheckIn(Guid connectionID)
        {
            lock (this.states)
            {
                return this.states.RemoveAll(s => s.ConnectionID == connectionID && s.State == ConnectionStateType.CheckedOut) > 0;
            }
        }

        public virtual void CheckOut(Connection connection, string comment, DateTime? expirationTimeUtc)
        {
            if (connection == null)
            {
                return;
            }

            lock (this.states)
            {
                this.states.RemoveAll(s => s.ConnectionID == connection.ID && s.State == ConnectionStateType.CheckedOut);
                this.states.Add(CreateDetail(connection.ID, ConnectionStateType.CheckedOut, comment, expirationTimeUtc));
            }
        }

        public virtual bool ReleaseLockEdit(Guid connectionID)
        {
            lock (this.states)
            {
                return this.states.RemoveAll(s => s.ConnectionID == connectionID && s.State == ConnectionStateType.LockEdit) > 0;
            }
        }

        /// <summary>
        /// The check-out of the entry, if any; an expired check-out counts only when <paramref name="activeOnly"/> is false.
        /// </summary>
        public virtual ConnectionStateInformationDetail GetCheckOut(string connectionID, bool activeOnly)
        {
            return this.Find(connectionID, ConnectionStateType.CheckedOut, activeOnly);
        }

        public virtual ConnectionStateInformationDetail GetLockEdit(string connectionID)
        {
            return this.Find(connectionID, ConnectionStateType.LockEdit, true);
        }

        public virtual ConnectionStateInformationDetail[] GetStates()
        {
            lock (this.states)
            {
                this.states.RemoveAll(s => s.IsExpired);
                return this.states.ToArray();
            }
        }

        public virtual void LockEdit(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            lock (this.states)
            {
                this.states.RemoveAll(s => s.ConnectionID == connection.ID && s.State == ConnectionStateType.LockEdit);
                this.states.Add(CreateDetail(connection.ID, ConnectionStateType.LockEdit, string.Empty, null));
            }
        }

        private static ConnectionStateInformationDetail CreateDetail(Guid connectionID, ConnectionStateType state, string comment, DateTime? expirationTimeUtc)
        {
            return new ConnectionStateInformationDetail
            {
                Comment = comment,
                ConnectionID = connectionID,
                CreationLoggedUserName = Environment.UserName,
                CreationUserInfoID = SecurityService.UserInfoID,
                ExpirationDateTimeUtc = expirationTimeUtc,
                State = state,
            };
        }

        private ConnectionStateInformationDetail Find(string connectionID, ConnectionStateType state, bool activeOnly)
        {
            if (!Guid.TryParse(connectionID, out Guid id))
            {
                return null;
            }

            lock (this.states)
            {
                return this.states.FirstOrDefault(s => s.ConnectionID == id && s.State == state && (!activeOnly || !s.IsExpired));
            }
        }
        #endregion
    }
}
