using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The licence of this installation: the serial that the user entered and what its check found.
    /// No serial can be validated here, so the program runs as an unregistered one.
    /// </summary>
    public static class RegistrationService
    {
        #region Properties
        public static bool IsEnterpriseEdition { get; private set; }

        public static bool IsLimitedMode => LastError == RegistrationError.InvalidSerial;

        public static RegistrationError LastError { get; private set; } = RegistrationError.NoSerial;

        public static string Serial { get; set; }

        /// <summary>
        /// Without a serial that passes the check, the program runs as the free edition.
        /// </summary>
        public static bool IsFreeEdition => CheckRegistration(false) != RegistrationError.None;

        public static bool IsReady => !IsLimitedMode;

        /// <summary>
        /// Whether the subscription of a registered serial has ended; an unregistered program has no subscription to end.
        /// </summary>
        public static bool SubscriptionExpired => CheckRegistration(false) == RegistrationError.None && SubscriptionEndDate.HasValue && SubscriptionEndDate.Value < System.DateTime.Now;

        private static System.DateTime? SubscriptionEndDate { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// The warning shown when a module of the product is used without a licence for it.
        /// </summary>
        public static string GetNotLicensedWarningMessage(ProductLicense.ProductTypes productType)
        {
            return string.Format(Properties.MsgResources.TheXModuleIsNotLicensed, productType);
        }

        /// <summary>
        /// The warning shown where a feature of a module (the product name) is used without the module's licence.
        /// </summary>
        public static string GetNotLicensedWarningMessage(ProductLicense.ProductTypes productType, ProductLicense.ProductNames productName)
        {
            return string.Format(Properties.MsgResources.TheXModuleIsNotLicensed, productType + " (" + productName + ")");
        }

        /// <summary>
        /// Whether this installation holds a licence for the module: only a registered enterprise serial carries module licences.
        /// </summary>
        public static bool IsLicensed(ProductLicense.ProductTypes productType, bool showWarning)
        {
            bool licensed = CheckRegistration(false) == RegistrationError.None && IsEnterpriseEdition;
            if (!licensed && showWarning)
            {
                UIService.ShowWarningMessage(GetNotLicensedWarningMessage(productType));
            }

            return licensed;
        }

        public static RegistrationError CheckRegistration(bool force)
        {
            if (!force && LastError != RegistrationError.NoSerial)
            {
                return LastError;
            }

            IsEnterpriseEdition = false;
            LastError = string.IsNullOrWhiteSpace(Serial) ? RegistrationError.NoSerial : RegistrationError.InvalidSerial;
            return LastError;
        }

        /// <summary>
        /// Whether the data source's licences may be shown: the data source keeps licences and the user manages it.
        /// </summary>
        public static bool CanShowLicenses()
        {
            return (DataSourceService.DataSource?.Security?.IsLicensesSupported ?? false) && SecurityService.IsAdministrator;
        }

        public static string GetLicenseWarningMessage(Business.Licenses.LicenseWarningType warningType)
        {
            switch (warningType)
            {
                case Business.Licenses.LicenseWarningType.RdmLicenseExpired:
                    return Properties.MsgResources.YourLicenseHasExpired;
                case Business.Licenses.LicenseWarningType.RdmLicenseExpiring:
                    return Properties.MsgResources.YourLicenseIsExpiringSoon;
                case Business.Licenses.LicenseWarningType.DataSourceLicenseExpired:
                    return Properties.MsgResources.SomeDataSourceLicensesHaveExpired;
                default:
                    return Properties.MsgResources.SomeDataSourceLicensesAreExpiringSoon;
            }
        }

        /// <summary>
        /// Whether a registered enterprise serial is in use; otherwise says that the feature needs the enterprise edition.
        /// </summary>
        public static bool ValidateEnterprise()
        {
            bool valid = CheckRegistration(false) == RegistrationError.None && IsEnterpriseEdition;
            if (!valid)
            {
                UIService.ShowWarningMessage(Properties.MsgResources.ThisFeatureRequiresTheEnterpriseEdition);
            }

            return valid;
        }

        public static void Buy()
        {
            TrackingService.OpenUrl("https://redirect.example/buy-license", TrackingService.CampaignRegistration);
        }

        public static string GetEditionLabel(ApplicationEdition edition)
        {
            return edition.ToString();
        }

        public static void RequestTrial()
        {
            TrackingService.OpenUrl("https://redirect.example/request-trial", TrackingService.CampaignRegistration);
        }
        #endregion

        /// <summary>
        /// Shows the registration of a serial; true when the user changed it. The serial is checked as always afterwards.
        /// </summary>
        public static bool ShowRegisterEnterprise()
        {
            bool hasChanges = false;
            return UIService.Service != null && UIService.Service.ShowRegistrationOption(out hasChanges) && hasChanges;
        }

        /// <summary>
        /// Shows the registration of the free edition; true when the user registered.
        /// </summary>
        public static bool ShowRegisterFree()
        {
            return UIService.Service?.ShowFreeRegistration() ?? false;
        }

        /// <summary>
        /// Whether the program is registered with a valid enterprise serial.
        /// </summary>
        public static bool IsRegisteredEnterprise => IsEnterpriseEdition && CheckRegistration(false) == RegistrationError.None;
    }
}
