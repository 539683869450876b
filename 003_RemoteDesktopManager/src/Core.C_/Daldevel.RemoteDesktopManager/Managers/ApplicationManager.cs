/*
 * Exposes application-wide state and lifetime calls by passing each read, write and call straight
 * to ApplicationService. Callers in this namespace therefore share whatever state
 * ApplicationService holds.
 */
using System;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers 
{
    static class ApplicationManager
    {
        internal static string ApplicationName
            => ApplicationService.ApplicationName;

        internal static IApplicationDescriptor Descriptor
            => ApplicationService.Descriptor;

        /// <summary>
        /// Both accessors forward, so a value set here is the one every later read of
        /// ApplicationService.IsClosing sees.
        /// </summary>
        internal static bool IsClosing
        {
            get => ApplicationService.IsClosing;
            set => ApplicationService.IsClosing = value;
        }

        internal static bool IsDVLSConsole =>
            ApplicationService.IsDVLSConsole;

        internal static bool IsLauncher => ApplicationService.IsLauncher;

        internal static bool IsRemoteDesktopManager => ApplicationService.IsRemoteDesktopManager;

        internal static string Version => ApplicationService.Version;

        internal static void DoEvents()
        {
            ApplicationService.DoEvents();
        }

        internal static void Exit()
        {
            ApplicationService.Exit();
        }

        /// <summary>
        /// All four flags pass through unchanged. When arguments are omitted, the defaults written
        /// here are sent, not any defaults ApplicationService might declare.
        /// </summary>
        internal static bool ForceExit(bool doExit = true, bool unattended = false, bool saveOpenedConnections = true, bool saveOptions = true)
        {
            return ApplicationService.ForceExit(doExit, unattended, saveOpenedConnections, saveOptions);
        }

    }
}
