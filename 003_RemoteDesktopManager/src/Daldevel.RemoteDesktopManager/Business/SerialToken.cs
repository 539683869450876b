using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The licence that the user entered on this computer: the registration name and the serial.
    /// </summary>
    [Serializable]
    public struct SerialToken
    {
        public bool HideLicenseInformation { get; set; }

        public string Name { get; set; }

        public string Serial { get; set; }
    }
}
