using System;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class RepositoryManager
    {
        #region Properties
        public static Guid DefaultRepositoryID => RepositoryService.DefaultRepositoryID;

        public static string DefaultRepositoryIDString => RepositoryService.DefaultRepositoryID.ToString();

        public static Guid GlobalRepositoryID => RepositoryService.GlobalRepositoryID;

        public static Guid NoneRepositoryID => RepositoryService.NoneRepositoryID;

        public static RepositoryEntity[] Repositories => RepositoryService.Repositories;

        public static bool IsNoneRepositoryCurrent => RepositoryService.IsNoneRepositoryCurrent;

        public static string RepositoryID => RepositoryService.RepositoryID;

        public static bool IsLocked => RepositoryService.IsLocked;

        public static string RepositoryName => RepositoryService.RepositoryName;
        #endregion

        #region Methods
        public static void ChangeRepository(Guid repositoryID)
        {
            RepositoryService.ChangeRepository(repositoryID);
        }

        public static RepositoryEntity GetNoneRepository()
        {
            return RepositoryService.GetNoneRepository();
        }

        public static bool IsCurrentRepository(string dataSourceID, string repositoryID)
        {
            return RepositoryService.IsCurrentRepository(dataSourceID, repositoryID);
        }

        public static void Refresh(bool force)
        {
            RepositoryService.Refresh(force);
        }
        #endregion

        public static RepositoryEntity Repository => RepositoryService.Repository;

        public static void ResetCache()
        {
            RepositoryService.ResetCache();
        }

        public static void SetForcePrompt(Business.DataSources.BaseConnectionDataSource dataSource)
        {
            RepositoryService.SetForcePrompt(dataSource);
        }
    }
}
