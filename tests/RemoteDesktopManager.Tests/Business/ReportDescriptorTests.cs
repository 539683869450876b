using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Business
{
    public class ReportDescriptorTests
    {
        [Fact]
        public void TheSQLPermissionReportListsTheRolesAndGrantsThatTheDataSourceGivesForTheUser()
        {
            var previous = ConnectionManager.DataSource;
            ConnectionManager.DataSource = new PermissionDataSource();
            try
            {
                var report = new SQLPermissionReportDescriptor { UserName = "alice", FullName = "Alice Smith" };

                var result = report.Refresh(new ReportParameterInfo());

                Assert.Equal("SQL Permission Report - Alice Smith (alice)", result.Title);
                Assert.Contains("<td>db_datareader</td>", result.Content);
                Assert.Contains("<td>GRANT SELECT ON dbo.Servers TO alice</td>", result.Content);
                Assert.DoesNotContain("No data to display", result.Content);
            }
            finally
            {
                ConnectionManager.DataSource = previous;
            }
        }

        private class PermissionDataSource : XmlConnectionDataSource
        {
            protected override SecuritySubDataSource CreateSecuritySubDataSource()
            {
                return new PermissionSecurity();
            }
        }

        private class PermissionSecurity : SecuritySubDataSource
        {
            public override SQLPermissionEntity GetSQLPermissionsForUser(string userName)
            {
                return new SQLPermissionEntity
                {
                    Roles = new[] { new SQLPermissionRoleEntity { Role = "db_datareader", Username = userName } },
                    Grants = new[]
                    {
                        new SQLPermissionGrantEntity
                        {
                            Username = userName,
                            DatabaseObject = "dbo.Servers",
                            Permission = "SELECT",
                            State = "GRANT",
                            Statement = "GRANT SELECT ON dbo.Servers TO " + userName,
                            ReverseStatement = "REVOKE SELECT ON dbo.Servers TO " + userName,
                        },
                    },
                };
            }
        }
    }
}
