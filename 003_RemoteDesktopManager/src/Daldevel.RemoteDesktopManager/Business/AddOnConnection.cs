using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings that an add-on keeps in an entry, in the add-on's own serialized form.
    /// </summary>
    [Serializable]
    public class AddOnConnection
    {
        public string Properties { get; set; }
    }
}
