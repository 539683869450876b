namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The authenticator-application second factor, and the account name that the application shows for it.
    /// </summary>
    public class GoogleAuthenticatorTwoFactorDescriptor : BaseTwoFactorDescriptor
    {
        #region Properties
        public static string AccountName { get; set; }
        #endregion
    }
}
