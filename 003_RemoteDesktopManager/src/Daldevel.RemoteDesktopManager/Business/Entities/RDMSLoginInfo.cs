namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class RDMSLoginInfo
    {
        public ServerLoginResult Result { get; set; }

        public TwoFactorEntity TwoFactorEntity { get; set; }
    }
}
