using System.Collections.Generic;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using System.Linq;
#if UseWPF
using System.Windows.Forms;
#endif
#if UseGTK
using Gtk;
#endif

namespace Daldevel.RemoteDesktopManager.Managers 
{
    static class ActionManager
    {
        internal static Connection BrowseCredentials(Connection[] connections = null)
        {
            return Daldevel.RemoteDesktopManager.Kernel.ActionService.BrowseCredentials(connections);
        }

        internal static bool CanCopyOTP(Connection currentConnection)
        {
            return Daldevel.RemoteDesktopManager.Kernel.ActionService.CanCopyOTP(currentConnection);
        }

        internal static void EditDataSourceSettings(DataSourceSettingsSections dataSourceSettingsOpenedSection = DataSourceSettingsSections.BackupSettings)
        {
            Daldevel.RemoteDesktopManager.Kernel.ActionService.EditDataSourceSettings(dataSourceSettingsOpenedSection);
        }

        internal static void ResolveSensitivesAndPasswords(IEnumerable<Connection> connections)
        {
            Daldevel.RemoteDesktopManager.Kernel.ActionService.ResolveSensitivesAndPasswords(connections.ToArray());
        }

        internal static void ResolveSensitivesAndPasswords(Connection[] connections)
        {
            Daldevel.RemoteDesktopManager.Kernel.ActionService.ResolveSensitivesAndPasswords(connections);
        }


    }
}
