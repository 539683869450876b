using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class RegistrationManager
    {
        #region Properties
        public static bool IsEnterpriseEdition => RegistrationService.IsEnterpriseEdition;

        public static bool IsLimitedMode => RegistrationService.IsLimitedMode;

        public static bool IsFreeEdition => RegistrationService.IsFreeEdition;

        public static bool IsReady => RegistrationService.IsReady;

        public static bool SubscriptionExpired => RegistrationService.SubscriptionExpired;

        public static string Serial
        {
            get { return RegistrationService.Serial; }
            set { RegistrationService.Serial = value; }
        }
        #endregion

        #region Methods
        public static bool CanShowLicenses() => RegistrationService.CanShowLicenses();

        public static string GetLicenseWarningMessage(Business.Licenses.LicenseWarningType warningType) => RegistrationService.GetLicenseWarningMessage(warningType);

        public static bool ValidateEnterprise() => RegistrationService.ValidateEnterprise();

        public static void Buy()
        {
            RegistrationService.Buy();
        }

        public static RegistrationError CheckRegistration(bool force)
        {
            return RegistrationService.CheckRegistration(force);
        }

        public static void RequestTrial()
        {
            RegistrationService.RequestTrial();
        }

        public static string GetNotLicensedWarningMessage(Business.ProductLicense.ProductTypes productType)
        {
            return RegistrationService.GetNotLicensedWarningMessage(productType);
        }

        public static string GetNotLicensedWarningMessage(Business.ProductLicense.ProductTypes productType, Business.ProductLicense.ProductNames productName)
        {
            return RegistrationService.GetNotLicensedWarningMessage(productType, productName);
        }

        public static bool IsLicensed(Business.ProductLicense.ProductTypes productType) => RegistrationService.IsLicensed(productType, false);

        public static bool IsLicensed(Business.ProductLicense.ProductTypes productType, bool showWarning) => RegistrationService.IsLicensed(productType, showWarning);

        public static bool ShowFeatureNotSupported(string message)
        {
            return UIService.ShowFeatureNotSupported(message);
        }
        #endregion

        public static bool ShowRegisterEnterprise() => RegistrationService.ShowRegisterEnterprise();

        public static bool ShowRegisterFree() => RegistrationService.ShowRegisterFree();

        public static bool IsRegisteredEnterprise => RegistrationService.IsRegisteredEnterprise;
    }
}
