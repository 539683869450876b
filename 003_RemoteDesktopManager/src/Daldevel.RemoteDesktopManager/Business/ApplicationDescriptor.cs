namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Remote Desktop Manager as an application of the suite.
    /// </summary>
    public class ApplicationDescriptor : IApplicationDescriptor
    {
        public string ApplicationTag => "RDM";
    }
}
