namespace Daldevel.RemoteDesktopManager.Business
{
    public class OnePasswordManagement
    {
        #region Nested types
        public class Keychain
        {
        }
        #endregion
    }
}
