using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    /// <summary>
    /// The opener of an existing Wayk Bastion: the bastion is already there, nothing is launched.
    /// </summary>
    public class VPNExistingWaykBastionOpener : VPNOpener
    {
        #region Constructors
        public VPNExistingWaykBastionOpener() : base(VPNService.Find(VPNApplication.WaykBastion, null))
        {
        }
        #endregion
    }
}
