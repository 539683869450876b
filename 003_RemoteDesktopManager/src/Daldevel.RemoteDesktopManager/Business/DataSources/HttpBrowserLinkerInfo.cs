using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HttpBrowserLinkerInfo
    {
        public Guid Id { get; set; }
    }
}
