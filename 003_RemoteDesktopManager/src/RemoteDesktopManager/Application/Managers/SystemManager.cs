/*
 * Exposes runtime facts from SystemService: assembly version, .NET runtime, architecture bitness
 * and a development computer flag. Each is read from the service on every access.
 */
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class SystemManager
    {
        internal static string AssemblyVersion => SystemService.AssemblyVersion;
        internal static string DotNetRunTime => SystemService.DotNetRunTime;
        internal static bool IsDevelopmentComputer => SystemService.IsDevelopmentComputer;
        internal static string RunningArchitectureBit => SystemService.RunningArchitectureBit;
    }
}
