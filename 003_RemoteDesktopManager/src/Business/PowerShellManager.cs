/*
 * Holds a settable IsPowerShell flag that any caller can read or change, plus OpenCmdLet, which
 * throws PlatformNotSupportedException on every call, so callers must not expect it to open
 * anything.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Microsoft.Win32;
using System;
using System.Windows.Forms;
using System.Security;
using Daldevel.RemoteDesktopManager.Kernel;
using Newtonsoft.Json;
using Daldevel.Server.ApiWrapper.Model;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PowerShellManager
    {
        public static bool IsPowerShell
        {
            get;
            set;
        }

        private const string RemoteDesktopManagerSnapInPath = @"SOFTWARE\Wow6432Node\Microsoft\PowerShell\1\PowerShellSnapIns\{0}";

        private const string ModuleName = "ModuleName";

        public static void OpenCmdLet()
        {
            throw new PlatformNotSupportedException();
        }
    }
}
