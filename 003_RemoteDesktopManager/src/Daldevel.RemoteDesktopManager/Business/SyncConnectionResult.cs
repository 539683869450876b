using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The outcome of a synchronization: its tasks, how many finished, and the actions they found.
    /// </summary>
    public class SyncConnectionResult
    {
        #region Variables
        private readonly List<SyncConnectionAction> actions = new List<SyncConnectionAction>();
        private readonly object syncRoot = new object();
        private int completedTaskCount;
        private int taskCount;
        #endregion

        #region Constructor
        public SyncConnectionResult(SyncTaskCountMode mode, string dataSourceId, string repositoryId)
        {
            this.Mode = mode;
            this.DataSourceId = dataSourceId;
            this.RepositoryId = repositoryId;
        }
        #endregion

        #region Properties
        public SyncConnectionAction[] Actions
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.actions.ToArray();
                }
            }
        }

        public int CompletedTaskCount => this.completedTaskCount;

        public string DataSourceId { get; }

        public SyncTaskCountMode Mode { get; }

        public string RepositoryId { get; }

        public int TaskCount => this.taskCount;
        #endregion

        #region Methods
        public void AddAction(SyncConnectionAction action)
        {
            lock (this.syncRoot)
            {
                this.actions.Add(action);
            }
        }

        public void BeginTask()
        {
            lock (this.syncRoot)
            {
                this.taskCount++;
            }
        }

        public void EndTask()
        {
            lock (this.syncRoot)
            {
                this.completedTaskCount++;
            }
        }
        #endregion
    }
}
