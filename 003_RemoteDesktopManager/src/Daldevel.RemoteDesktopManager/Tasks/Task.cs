using System;

namespace Daldevel.RemoteDesktopManager.Tasks
{
    /// <summary>
    /// A background task of the program: what it applies to, what it does when run, and what it does on the heartbeat and when the data source changes.
    /// </summary>
    public abstract class Task
    {
        #region Properties
        public bool SupportDataSource { get; protected set; }

        public bool SupportUserDataSource { get; protected set; }

        public bool SupportUserList { get; protected set; }
        #endregion

        #region Methods
        public virtual void OnEngine_SelectedDataSourceChanged(object sender, EventArgs e)
        {
        }

        public virtual void OnHeartBeat(HeartBeatContext context)
        {
        }

        protected abstract bool Execute(TaskContext context);
        #endregion
    }
}
