namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The Duo application that a data source signs in with.
    /// </summary>
    public class DuoSettingsEntity
    {
        #region Properties
        public string ApiHostname { get; set; }

        public string DuoUsername { get; set; }

        public string IntegrationKey { get; set; }

        public string SecretKey { get; set; }
        #endregion
    }
}
