/*
 * Sets the security capability flags for the SQLite data source: licenses depend on the enterprise
 * edition check, offline two-factor and system administrator report true, and security groups,
 * users, Windows authentication and the overall flag report false.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class SQLiteSecuritySubDataSource : DatabaseSecuritySubDataSource
    {
        public override bool IsLicensesSupported
        {
            get
            {
                // Read from RegistrationManager on each access; this class caches nothing.
                return RegistrationManager.IsEnterpriseEdition;
            }
        }

        public override bool IsOfflineTwoFactorSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsSecurityGroupSupported
        {
            get
            {
                return false;
            }
        }

        public override bool IsSupported
        {
            get
            {
                // The overall flag stays false even though offline two-factor and system
                // administrator report true.
                return false;
            }
        }

        public override bool IsSystemAdministrator
        {
            get
            {
                return true;
            }
        }

        public override bool IsUserSupported
        {
            get
            {
                return false;
            }
        }

        public override bool IsWindowsAuthenticationSupported
        {
            get
            {
                return false;
            }
        }
    }
}
