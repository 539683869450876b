using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// The application's options, kept in the option file.
    /// </summary>
    [Serializable]
    public class Option : IOption
    {
        #region Offline
        public DebugLevel[] DebugLevels { get; set; } = new DebugLevel[0];

        public List<string> DeleteOnStartUp { get; set; } = new List<string>();

        public bool DisableExecuteTypingMacroBalloon { get; set; }

        public bool DisableOfflineMultiThread { get; set; }

        public string LastOpenedPlayList { get; set; }

        public SerialToken LocalLicenseToken { get; set; }

        public bool OpenSessionShortcutSilent { get; set; }

        public bool ReconnectOnDoubleClick { get; set; }

        public int SynchronizerAutomaticRefreshTimer { get; set; } = 60;

        public bool SynchronizerEnableExecution { get; set; } = true;

        public bool SynchronizerForceAutomaticRefresh { get; set; }

        public OfflineEngineType OfflineEngineType { get; set; }

        [XmlIgnore]
        public SecureString OfflinePassword
        {
            get { return (this.OfflinePasswordHash ?? string.Empty).ToSecureString(); }
            set { this.OfflinePasswordHash = value.FromSecureString(); }
        }

        public string OfflinePasswordHash { get; set; }

        public OfflineSecurity OfflineSecurity { get; set; }

        public bool PromptForOfflineAccess { get; set; }

        public SecretServerVersion SecretServerVersion { get; set; } = SecretServerVersion.SS_10_8_OR_GREATER;

        public bool IsDebugLevel(DebugLevel level)
        {
            return this.DebugLevels != null && this.DebugLevels.Contains(level);
        }
        #endregion

        #region User interface
        public bool AutoLockOnMinimize { get; set; }

        public LinuxUITheme LinuxTheme { get; set; }

        public LocalLogRecordType LocalLogRecord { get; set; }
        #endregion

        #region User activity report
        public DateFilter UserAccessDateFilter { get; set; } = DateFilter.Last7Days;

        public ConnectionLogGridDateKind UserAccessDateKind { get; set; } = ConnectionLogGridDateKind.Timestamp;

        public DateTime? UserAccessEndDate { get; set; }

        public DateTime? UserAccessStartDate { get; set; }
        #endregion
    }
}
