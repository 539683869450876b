using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The repositories (vaults) of the current data source.
    /// </summary>
    public static class RepositoryService
    {
        #region Variables
        private static RepositoryEntity[] repositories;
        #endregion

        #region Properties
        public static Guid DefaultRepositoryID => Guid.Empty;

        public static Guid GlobalRepositoryID { get; } = new Guid("00000000-0000-0000-0000-000000000001");

        /// <summary>
        /// The repositories of the current data source, read on first use.
        /// </summary>
        public static RepositoryEntity[] Repositories
        {
            get
            {
                Refresh(false);
                return repositories;
            }
            private set => repositories = value;
        }

        /// <summary>
        /// The repository that stands for "no repository": the data source's entries outside every vault.
        /// </summary>
        public static Guid NoneRepositoryID { get; } = new Guid("00000000-0000-0000-0000-000000000002");

        public static bool IsNoneRepositoryCurrent => RepositoryID.ToGuid() == NoneRepositoryID;

        /// <summary>
        /// The repository that the current data source shows.
        /// </summary>
        public static string RepositoryID => DataSourceService.DataSource?.RepositoryID ?? string.Empty;

        public static bool IsLocked => CurrentRepository?.IsLocked ?? false;

        public static string RepositoryName => CurrentRepository?.Name ?? string.Empty;

        private static RepositoryEntity CurrentRepository => Repositories?.FirstOrDefault(r => r.ID == RepositoryID.ToGuid());
        #endregion

        #region Methods
        public static void ChangeRepository(Guid repositoryID)
        {
            var dataSource = DataSourceService.DataSource;
            if (dataSource == null)
            {
                return;
            }

            dataSource.RepositoryID = repositoryID.ToString();
            Refresh(true);
        }

        /// <summary>
        /// The repository that stands for "no repository", for a data source whose user sees no vault.
        /// </summary>
        public static RepositoryEntity GetNoneRepository()
        {
            return new RepositoryEntity
            {
                ID = NoneRepositoryID,
                Name = Properties.UIResources.lblNone,
                IsAllowedOffline = false
            };
        }

        /// <summary>
        /// Whether the data source and repository of a job that started earlier are still the ones shown.
        /// </summary>
        public static bool IsCurrentRepository(string dataSourceID, string repositoryID)
        {
            var dataSource = DataSourceService.DataSource;
            return dataSource != null
                && string.Equals(dataSource.ID.ToString(), dataSourceID, StringComparison.OrdinalIgnoreCase)
                && string.Equals(dataSource.RepositoryID ?? string.Empty, repositoryID ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        public static void Refresh(bool force)
        {
            if (!force && repositories != null)
            {
                return;
            }

            var dataSource = DataSourceService.DataSource;
            if (dataSource != null && dataSource.IsLogged && dataSource.Security.IsRepositorySupported)
            {
                Repositories = dataSource.Security.GetRepositories() ?? new RepositoryEntity[0];
                return;
            }

            var repository = dataSource?.Repository;
            Repositories = repository == null ? new RepositoryEntity[0] : new[] { repository };
        }
        #endregion

        public static RepositoryEntity Repository => CurrentRepository;

        /// <summary>
        /// The data sources whose user is asked which repository to open at the next sign-in.
        /// </summary>
        public static System.Collections.Generic.HashSet<Guid> ForcePromptDataSources { get; } = new System.Collections.Generic.HashSet<Guid>();

        public static void ResetCache()
        {
            Repositories = null;
        }

        public static void SetForcePrompt(Business.DataSources.BaseConnectionDataSource dataSource)
        {
            if (dataSource != null)
            {
                ForcePromptDataSources.Add(dataSource.ID);
            }
        }
    }
}
