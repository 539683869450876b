namespace Daldevel.RemoteDesktopManager.Business
{
    public class DuoDevice
    {
        public System.Collections.Generic.List<DuoCapability> CapabilitiesType { get; set; } = new System.Collections.Generic.List<DuoCapability>();

        public string Device { get; set; }

        public string DisplayName { get; set; }

        public string Type { get; set; }
    }
}
