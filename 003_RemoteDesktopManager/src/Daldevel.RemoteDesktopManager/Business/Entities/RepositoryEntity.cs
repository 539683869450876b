namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [System.Serializable]
    public class RepositoryEntity
    {
        #region Properties
        public System.Guid ID { get; set; }

        public bool IsAllowedOffline { get; set; } = true;

        public string Name { get; set; }
        #endregion
    }
}
