using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    /// <summary>
    /// Opens and closes the VPN of an entry for the VPN type it is made for.
    /// </summary>
    public class VPNOpener
    {
        #region Constructors
        public VPNOpener(VPNTypeDescriptor typeDescriptor)
        {
            this.TypeDescriptor = typeDescriptor;
        }
        #endregion

        #region Properties
        public VPNTypeDescriptor TypeDescriptor { get; }
        #endregion
    }
}
