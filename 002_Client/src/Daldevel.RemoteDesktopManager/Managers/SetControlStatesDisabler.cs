using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Holds back the updating of the main window's controls for the time of a using block.
    /// </summary>
    public sealed class SetControlStatesDisabler : IDisposable
    {
        public SetControlStatesDisabler()
        {
            UIManager.DisableSetControlStates();
        }

        public void Dispose()
        {
            UIManager.EnableSetControlStates();
        }
    }
}
