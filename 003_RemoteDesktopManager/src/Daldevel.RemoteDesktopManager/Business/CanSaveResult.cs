namespace Daldevel.RemoteDesktopManager.Business
{
    public class CanSaveResult
    {
        #region Enums
        public enum ValidationError
        {
            NoError,
            AccessToThisGroupRefused,
            AcesssDepartmentPermissionRestriction,
            IncorrectAddressee,
            IncorrectDatabaseAddressee,
            RootAccessDenied,
        }
        #endregion

        #region Constructors
        public CanSaveResult()
        {
        }

        public CanSaveResult(SaveMode mode, ValidationError error)
        {
            this.Mode = mode;
            this.Error = error;
        }
        #endregion

        public string DeniedGroupName { get; set; }

        public ValidationError Error { get; set; }

        public System.Guid[] MissingSecurityGroups { get; set; }

        public string[] MissingSecurityGroupNames { get; set; }

        public SaveMode Mode { get; set; }

        /// <summary>
        /// Whether the user may save.
        /// </summary>
        public bool Result { get; set; }
    }
}
