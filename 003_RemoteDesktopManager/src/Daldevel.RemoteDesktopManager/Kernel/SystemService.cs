using System;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Facts about the running program and machine.
    /// </summary>
    public static class SystemService
    {
        #region Properties
        public static string AssemblyVersion => typeof(SystemService).Assembly.GetName().Version.ToString();

        public static string DotNetRunTime => Environment.Version.ToString();

        public static bool IsDevelopmentComputer => Debugger.IsAttached;

        public static string RunningArchitectureBit => Environment.Is64BitProcess ? "64-bit" : "32-bit";
        #endregion
    }
}
