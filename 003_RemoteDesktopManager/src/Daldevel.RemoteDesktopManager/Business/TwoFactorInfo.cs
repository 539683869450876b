namespace Daldevel.RemoteDesktopManager.Business
{
    public class TwoFactorInfo
    {
        public string AccountName { get; set; }

        public TwoFactorAuthenticationType AuthenticationType { get; set; }

        public DuoCapability DuoSelectedCapability { get; set; }

        public string DuoSelectedDeviceID { get; set; }

        public string Key { get; set; }

        public bool IsConfigured { get; set; }

        public bool IsPreConfigured { get; set; }

        public string ValidationCode { get; set; }

        public void Reset()
        {
            this.AccountName = null;
            this.AuthenticationType = TwoFactorAuthenticationType.None;
            this.DuoSelectedCapability = DuoCapability.None;
            this.DuoSelectedDeviceID = null;
            this.IsConfigured = false;
            this.IsPreConfigured = false;
            this.Key = null;
            this.ValidationCode = null;
        }

        public bool IsSOLROTIATwoFactor { get; set; }

        public TwoFactorInfo Clone()
        {
            return (TwoFactorInfo)this.MemberwiseClone();
        }
    }
}
