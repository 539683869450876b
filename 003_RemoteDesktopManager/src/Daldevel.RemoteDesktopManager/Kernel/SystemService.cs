using System;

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

        /// <summary>
        /// The program never runs as on the maker's development computers.
        /// </summary>
        public static bool IsDevelopmentComputer => false;

        public static string RunningArchitectureBit => Environment.Is64BitProcess ? "64-bit" : "32-bit";
        #endregion
    }
}
