using System.Collections.Generic;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    public interface IOption
    {
        List<string> DeleteOnStartUp { get; set; }


        bool DisableExecuteTypingMacroBalloon { get; set; }
        bool DisableOfflineMultiThread { get; set; }

        string LastOpenedPlayList { get; set; }

        SerialToken LocalLicenseToken { get; set; }

        bool OpenSessionShortcutSilent { get; set; }

        bool ReconnectOnDoubleClick { get; set; }

        int SynchronizerAutomaticRefreshTimer { get; set; }

        bool SynchronizerEnableExecution { get; set; }

        bool SynchronizerForceAutomaticRefresh { get; set; }

        OfflineEngineType OfflineEngineType { get; set; }

        SecureString OfflinePassword { get; set; }

        OfflineSecurity OfflineSecurity { get; set; }

        bool PromptForOfflineAccess { get; set; }

        SecretServerVersion SecretServerVersion { get; set; }

        bool AutoLockOnMinimize { get; set; }

        LinuxUITheme LinuxTheme { get; set; }

        LocalLogRecordType LocalLogRecord { get; set; }

        DateFilter UserAccessDateFilter { get; set; }

        ConnectionLogGridDateKind UserAccessDateKind { get; set; }

        System.DateTime? UserAccessEndDate { get; set; }

        System.DateTime? UserAccessStartDate { get; set; }

        bool IsDebugLevel(DebugLevel level);
    }
}
