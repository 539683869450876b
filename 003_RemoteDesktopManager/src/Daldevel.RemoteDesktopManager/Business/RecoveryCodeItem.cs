using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A recovery code of an entry's one-time password, and whether it was used.
    /// </summary>
    [Serializable]
    public class RecoveryCodeItem
    {
        public string Code { get; set; }

        public bool IsUsed { get; set; }
    }
}
