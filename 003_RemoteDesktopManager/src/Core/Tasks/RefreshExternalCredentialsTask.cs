/*
 * A task whose work runs on heartbeats rather than in Execute, which does nothing and reports
 * success. On a heartbeat it refreshes external credentials through PrivateKeyManager, with errors
 * logged to file instead of shown, and then records the time. The data source change handler and
 * the heartbeat share lastTaskExecution, and the refresh runs only while that field is unset.
 */
using Daldevel.RemoteDesktopManager.Business.DataModel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Tasks;
using Daldevel.Utils;
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Tasks
{
    [LocalizedDisplayName(typeof(TaskResources), nameof(TaskResources.RefreshExternalCredentialsTask_DisplayName))]
    public class RefreshExternalCredentialsTask : Task
    {
        /// <summary>
        /// Null means no refresh has been recorded yet; both the heartbeat and the data source
        /// change handler set it.
        /// </summary>
        private DateTime? lastTaskExecution = null;

        [LocalizedDisplayName(typeof(TaskResources), nameof(TaskResources.RefreshExternalCredentialsTask_MinutesToRun_DisplayName))]
        [LocalizedDescription(typeof(TaskResources), nameof(TaskResources.RefreshExternalCredentialsTask_MinutesToRun_Description))]
        [LocalizedCategory(typeof(TaskResources), nameof(TaskResources.RefreshExternalCredentialsTask_Category))]
        [DefaultValue(5)]
        public uint RefreshTimer { get; set; } = 5;

        public RefreshExternalCredentialsTask()
        {
            SupportDataSource = true;
            SupportUserDataSource = true;
            SupportUserList = true;
        }

        protected override bool Execute(TaskContext context)
        {
            return true;
        }

        public override void OnEngine_SelectedDataSourceChanged(object sender, EventArgs e)
        {
            // Sets the time only when none is stored, so an earlier value is kept.
            lastTaskExecution = lastTaskExecution.HasValue ? lastTaskExecution : DateTime.UtcNow;
        }

        public override void OnHeartBeat(HeartBeatContext context)
        {
            if (RefreshTimer == 0)
                return;

            // True only while no execution time is recorded; RefreshTimer is tested here only
            // against zero.
            bool refreshTimeReached = lastTaskExecution.HasValue == false;

            if (refreshTimeReached == false)
                return;

            //Note: we want to log silently (not popup the message). It makes the extension [almost] unusable in case there is an error.
            PrivateKeyManager.RefreshExternalCredentials(false, true);

            // Recording the time after the refresh makes later heartbeats return at the check
            // above.
            lastTaskExecution = DateTime.UtcNow;
        }
    }
}
