/*
 * Builds an HTML dashboard that summarizes the current vault. GenerateHtml chooses between the
 * private vault and the shared data source, then gathers the expiring and expired entries and, if
 * asked, PAM checkouts and access requests. It assembles a header row of count panels and a second
 * row of list and pie-chart panels. Warnings for licenses, plain HTTP servers, SQLite on network
 * drives and legacy security are attached to the same definition. Fetching checkouts or access
 * requests also overwrites the public static arrays AccessRequests and PamCheckouts, so the output
 * and those arrays depend on whichever vault and data source are current at call time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Actions;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Licenses;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.SecurityRoles;
using Daldevel.RemoteDesktopManager.Images;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.Server.Pam.Dto;
using Daldevel.Server.Managers.Pam.Enums;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Holds no state apart from the two public arrays; each call rebuilds everything from the
    /// global managers.
    /// </summary>
    public static class RootDashboardOverviewManager
    {
        /// <summary>
        /// Replaced with the full list from TemporaryAccessManager, with every status included,
        /// each time access requests are fetched while the data source supports them. Otherwise it
        /// keeps its previous contents.
        /// </summary>
        public static Business.Entities.AccessRequestEntity[] AccessRequests = Array.Empty<Business.Entities.AccessRequestEntity>();
        /// <summary>
        /// Replaced with the data source's active and pending checkouts each time they are fetched
        /// from an RDMS data source. It is left as it was for any other data source type.
        /// </summary>
        public static PamCheckout[] PamCheckouts = Array.Empty<PamCheckout>();

        /// <summary>
        /// False while the private vault is current, so both the checked-out header panel and the
        /// checkout list panel are hidden there.
        /// </summary>
        private static bool IsCheckoutSupported => !PrivateConnectionManager.IsCurrent && ConnectionStateManager.IsCheckoutSupported;

        /// <summary>
        /// Both flags default to false, so a plain call skips the two lookups and their panels. The
        /// returned string is whatever HtmlDashboardGenerator produces for the assembled
        /// definition.
        /// </summary>
        public static string GenerateHtml(bool getPamCheckOuts = false, bool getAccessRequests = false)
        {
            var htmlGenerator = new HtmlDashboardGenerator();
            Connection[] connections;
            string title;

            // The private vault forces both flags off, so PAM and access-request panels never
            // appear for it.
            if (PrivateConnectionManager.IsCurrent)
            {
                connections = PrivateConnectionManager.Connections;
                title = UIResources.mnuPrivateVault;
                getPamCheckOuts = false;
                getAccessRequests = false;
            }
            else
            {
                connections = ConnectionManager.Connections;
                title = RepositoryManager.RepositoryName;
                // PAM checkouts are only requested when the data source is ready and online.
                // Access requests get no such guard here and depend on IsAccessRequestSupported
                // inside their own method.
                getPamCheckOuts &= ConnectionManager.DataSource.IsReady && !ConnectionManager.DataSource.IsOffline;
            }

            // Entries flagged ExcludeFromNotifications are dropped before counting, so they appear
            // in neither the header counts nor the expiring and expired lists.
            var expiringConnections = connections.Where(connection => !connection.ExcludeFromNotifications && ConnectionStatusManager.IsExpiringAny(connection)).ToArray();
            var expiredConnections = connections.Where(connection => !connection.ExcludeFromNotifications && ConnectionStatusManager.IsExpiredAny(connection)).ToArray();
            // The empty defaults keep the counts at zero and let CreatePanels skip the list panels
            // when a flag is off or a lookup fails.
            var pamCheckOuts = Array.Empty<HtmlDashboardListValue>();
            var accessRequests = Array.Empty<HtmlDashboardListValue>();

            if (getPamCheckOuts)
            {
                pamCheckOuts = GetPamCheckOutDashboardListValues();
            }

            if (getAccessRequests)
            {
                accessRequests = GetAccessRequestsDashboardListValues();
            }

            // With a null or empty name the title is just the dashboard label; otherwise the name
            // follows after a dash.
            var html = string.IsNullOrEmpty(title) ? UIResources.gbDashboard : $"{UIResources.gbDashboard} - {title}";

            // The row order is fixed: counts first, then lists and charts. Both enumerables are
            // materialized here with ToArray, so all panel methods run during this call.
            var dashboardDefinition = new HtmlDashboardDefinition
            {
                Rows = new List<HtmlDashboardRow>
                {
                    new HtmlDashboardRow(CreateHeaderPanels(expiringConnections, expiredConnections, pamCheckOuts.Length, accessRequests.Length).ToArray()),
                    new HtmlDashboardRow(CreatePanels(connections, expiringConnections, expiredConnections, pamCheckOuts, accessRequests).ToArray())
                },
                Title = html,
                Warnings = GenerateDashboardWarnings()
            };

            return htmlGenerator.Generate(dashboardDefinition, true);
        }
        
        /// <summary>
        /// Each slice is a fraction of EntryCount plus GroupCount, read from the current UI
        /// engine's stats. No values come back when the stats are null or the total is zero.
        /// </summary>
        private static IEnumerable<HtmlDashboardPieChartValue> CreateEntryTypePieChartValues()
        {
            var info = EngineCurrencyManager.CurrentUIEngine.Stats;
            if (info == null)
            {
                yield break;
            }

            // Folders are added to the denominator because they get their own slice. For example,
            // 8 entries and 2 folders give a total of 10.
            var total = info.EntryCount + info.GroupCount;

            // VPN and synchronizer entries are taken out of the session count because each has its
            // own slice below. With 7 sessions, 1 VPN and 1 synchronizer, the session slice shows
            // 5.
            var sessionCount = info.SessionCount - info.VPNCount - info.SynchronizerCount;
            var informationCount = info.DataEntryCount;
            var documentCount = info.DocumentCount;
            var credentialCount = info.CredentialCount;
            var folderCount = info.GroupCount;
            var sessionToolCount = info.SessionScriptToolCount;
            var contactCount = info.ContactCount;
            var syncCount = info.SynchronizerCount;
            var vpnCount = info.VPNCount;
            var subConnectionCount = info.SubConnectionCount;

            // This check comes before any division, so no slice divides by zero.
            if (total == 0)
            {
                yield break; // nothing to do
            }

            // Types with a zero count are skipped, so the chart lists only the types that are
            // present. The label carries the raw count and the value carries the fraction; for
            // example, 5 of 10 gives 0.5.
            if (sessionCount > 0)
            {
                yield return new HtmlDashboardPieChartValue($"{BusinessResources.ConnectionType_Session} ({sessionCount})", (float)sessionCount / total, ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.Session));
            }

            if (informationCount > 0)
            {
                yield return new HtmlDashboardPieChartValue($"{BusinessResources.ConnectionType_DataEntry} ({informationCount})", (float)informationCount / total, ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.DataEntry));
            }

            if (documentCount > 0)
            {
                yield return new HtmlDashboardPieChartValue($"{BusinessResources.ConnectionType_Document} ({documentCount})", (float)documentCount / total, ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.Document));
            }

            if (folderCount > 0)
            {
                yield return new HtmlDashboardPieChartValue($"{BusinessResources.ConnectionType_Group} ({folderCount})", (float)folderCount / total, ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.Group));
            }

            if (credentialCount > 0)
            {
                yield return new HtmlDashboardPieChartValue($"{BusinessResources.ConnectionType_Credential} ({credentialCount})", (float)credentialCount / total, ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.Credential));
            }

            if (sessionToolCount > 0)
            {
                yield return new HtmlDashboardPieChartValue($"{BusinessResources.ConnectionType_SessionTool} ({sessionToolCount})", (float)sessionToolCount / total, ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.SessionTool));
            }

            if (contactCount > 0)
            {
                yield return new HtmlDashboardPieChartValue($"{BusinessResources.ConnectionType_Contact} ({contactCount})", (float)contactCount / total, ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.Contact));
            }

            if (syncCount > 0)
            {
                yield return new HtmlDashboardPieChartValue($"{BusinessResources.ConnectionType_Sync} ({syncCount})", (float)syncCount / total, ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.Sync));
            }

            if (vpnCount > 0)
            {
                yield return new HtmlDashboardPieChartValue($"{BusinessResources.ConnectionType_VPN} ({vpnCount})", (float)vpnCount / total, ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.VPN));
            }

            // Sub-connections use a UI label and a fixed palette color rather than a
            // connection-type resource.
            if (subConnectionCount > 0)
            {
                yield return new HtmlDashboardPieChartValue($"{UIResources.gbSubConnection} ({subConnectionCount})", (float)subConnectionCount / total, ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.SlateBlue));
            }
        }

        /// <summary>
        /// Yields the count panels in display order. The vault, certificate, PAM, access-request
        /// and checkout panels are conditional, while the entries, expired and expiring panels
        /// always appear.
        /// </summary>
        private static IEnumerable<HtmlDashboardPanel> CreateHeaderPanels(Connection[] expiringConnections, Connection[] expiredConnections, int pamCheckOutsCount, int accessRequestsCount)
        {
            // Shows at least 1, even when the repository list is empty.
            var vaultsCount = Math.Max(RepositoryManager.Repositories.Length, 1);
            var expiringConnectionsCount = expiringConnections.Length;
            var expiredConnectionsCount = expiredConnections.Length;

            if (!PrivateConnectionManager.IsCurrent)
            {
                // The vaults panel carries a protocol-handler URI that triggers the vault
                // selection action.
                yield return new HtmlDashboardSimplePanel(
                    UIResources.lblVaults,
                    SvgNames.Vault,
                    vaultsCount,
                    null,
                    ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.VaultSelection)
                );
            }

            // The entry count comes from the private vault's engine when it is current, and
            // otherwise from the current UI engine.
            var entriesCount = PrivateConnectionManager.IsCurrent ? PrivateConnectionManager.Engine.Stats.EntryCount : EngineCurrencyManager.CurrentUIEngine.Stats.EntryCount;
            yield return new HtmlDashboardSimplePanel(
                UIResources.lblEntries,
                SvgNames.Root,
                entriesCount
            );

            if (!PrivateConnectionManager.IsCurrent)
            {
                yield return new HtmlDashboardSimplePanel(
                    UIResources.gbCertificates,
                    SvgNames.Certificates,
                    EngineCurrencyManager.CurrentUIEngine.Stats.CertificateCount
                );
            }

            // Unlike the access-request panel, the PAM panel disappears entirely when its count is
            // zero.
            if (pamCheckOutsCount > 0)
            {
                yield return new HtmlDashboardSimplePanel(
                    UIResources.gbPamCheckouts,
                    SvgNames.PrivilegedAccount,
                    pamCheckOutsCount
                );
            }

            // Shown whenever temporary access is supported, even at zero. At zero it falls back to
            // the default color instead of green.
            if (TemporaryAccessManager.IsSupported)
            {
                yield return new HtmlDashboardSimplePanel(
                    UIResources.gbPendingAccessRequests,
                    SvgNames.TemporaryAccess,
                    accessRequestsCount,
                    accessRequestsCount > 0 ? System.Drawing.Color.Green : System.Drawing.Color.FromArgb(31, 133, 235),
                    ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.AccessRequestSelection)
                );
            }

            if (IsCheckoutSupported)
            {
                // Green when at least one entry is checked out; the default color at zero.
                var checkoutCount = ConnectionStateManager.CheckoutCount;
                yield return new HtmlDashboardSimplePanel(
                    UIResources.lblCheckedOut,
                    SvgNames.CheckOut,
                    checkoutCount,
                    checkoutCount > 0 ? System.Drawing.Color.Green : System.Drawing.Color.FromArgb(31, 133, 235)
                );
            }

            // The expired and expiring panels always appear, and turn red or orange only when
            // their count is above zero.
            yield return new HtmlDashboardSimplePanel(
                UIResources.gbExpiredEntries,
                SvgNames.Expired,
                expiredConnectionsCount,
                expiredConnectionsCount > 0 ? System.Drawing.Color.Red : System.Drawing.Color.FromArgb(31, 133, 235)
            );

            yield return new HtmlDashboardSimplePanel(
                UIResources.gbExpiringEntries,
                SvgNames.Expiring,
                expiringConnectionsCount,
                expiringConnectionsCount > 0 ? System.Drawing.Color.Orange : System.Drawing.Color.FromArgb(31, 133, 235)
            );
        }

        /// <summary>
        /// Produces the list panels first, in a fixed order and only when they have items. The
        /// entry-type chart always follows, and the password-age chart is added only when the
        /// password analyzer is supported.
        /// </summary>
        private static IEnumerable<HtmlDashboardPanel> CreatePanels(Connection[] connections, Connection[] expiringConnections, Connection[] expiredConnections, HtmlDashboardListValue[] pamCheckOuts, HtmlDashboardListValue[] accessRequests)
        {
            // The null-conditional comparison is false for a null array, so both null and empty
            // arrays skip the panel.
            if (pamCheckOuts?.Length > 0)
            {
                yield return new HtmlDashboardListPanel(UIResources.gbPamCheckouts, values: pamCheckOuts);
            }

            if (accessRequests?.Length > 0)
            {
                // The administrator flag is passed to the list panel together with the request
                // rows built by GetAccessRequestsDashboardListValues.
                yield return new HtmlDashboardListPanel(UIResources.gbPendingAccessRequests, SecurityManager.IsAdministrator, values: accessRequests);
            }

            if (IsCheckoutSupported)
            {
                // Filters the full connection list, not only the expiring or expired entries. Each
                // row opens its entry through a protocol-handler URI.
                var checkedoutConnections = connections.Where(c => ConnectionStateManager.IsCheckedOut(c, true));
                var checkedoutConnectionList = checkedoutConnections.ToArray();
                if (checkedoutConnectionList.Length > 0)
                {
                    yield return new HtmlDashboardListPanel(UIResources.lblCheckouts, values: checkedoutConnectionList.Select(c => new HtmlDashboardListValue(c.Name, string.Empty, c.GroupMain, ProtocolHandlerManager.GenerateUri(c, ProtocolHandlerAction.OpenEntry), HtmlExportManager.GetImageFromConnection(c))).ToArray());
                }
            }


            if (expiredConnections?.Length > 0)
            {
                // At most 50 expired entries are listed. When more exist, GetXOfY appends a count
                // suffix to the title; for example, 73 expired entries give a suffix built from 50
                // and 73.
                yield return new HtmlDashboardListPanel($"{UIResources.gbExpiredEntries}{GetXOfY(expiredConnections, 50)}", values: expiredConnections.Take(50).Select(
                    connection => new HtmlDashboardListValue(connection.Name, string.Empty, connection.GroupMain, ProtocolHandlerManager.GenerateUri(connection, ProtocolHandlerAction.OpenEntry), HtmlExportManager.GetImageFromConnection(connection))).ToArray());
            }

            if (expiringConnections?.Length > 0)
            {
                // The title includes the configured notification window in days. Each row shows
                // that entry's remaining days as its second value.
                yield return new HtmlDashboardListPanel(
                    $"{UIResources.gbExpiringEntries} - {BusinessManager.OptionService.NotificationExpiringDays} {UIResources.lblDaysLowercase}{GetXOfY(expiringConnections, 50)}",
                    values: expiringConnections.Take(50).Select(
                        connection => new HtmlDashboardListValue(connection.Name, $"{ConnectionStatusManager.GetExpirationDays(connection)} {UIResources.lblDaysLowercase}", connection.GroupMain, ProtocolHandlerManager.GenerateUri(connection, ProtocolHandlerAction.OpenEntry), HtmlExportManager.GetImageFromConnection(connection))).ToArray()
                );
            }

            // Always added, even when CreateEntryTypePieChartValues yields nothing.
            yield return new HtmlDashboardPieChartPanel(UIResources.gbTypes, null, CreateEntryTypePieChartValues().ToArray());

            if (ActionManager.SupportPasswordAnalyzer)
            {
                // The chart links to the password analyzer action and passes a fixed identifier as
                // its argument.
                yield return new HtmlDashboardPieChartPanel(UIResources.gbPasswordAges, ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.PasswordAnalyzer, "E3CF99F5-1027-47A5-9760-3EDDF4D196A6"), CreatePasswordAgePieChartValues(connections).ToArray());
            }
        }

        /// <summary>
        /// Each age is the number of whole days since the first password-history item's date,
        /// measured from local now. Entries with no history, or with a blank date string, are left
        /// out.
        /// </summary>
        private static IEnumerable<HtmlDashboardPieChartValue> CreatePasswordAgePieChartValues(Connection[] connections)
        {
            // The second Where runs only on entries that passed the length check, so index 0
            // always exists when it is read.
            var passwordDates = connections.Where(c => c.MetaInformation?.PasswordHistory?.Length > 0)
                .Where(c => !string.IsNullOrWhiteSpace(c.MetaInformation?.PasswordHistory[0].ModifiedDateTimeString))
                .Select(c => (int)(DateTime.Now - c.MetaInformation.PasswordHistory[0].ModifiedDateTime).TotalDays)
                .ToArray();

            var total = passwordDates.Length;
            if (total == 0)
            {
                yield break; // nothing to do
            }

            // Integer percentages round down, and the loss goes to the remainder slice. For
            // example, ages 10, 40 and 400 give 33% for 31 to 90 days, 33% for over a year, and
            // 34% for the remainder.
            var threeMonths = passwordDates.Count(i => i > 30 && i <= 90) * 100 / total;
            var sixMonths = passwordDates.Count(i => i > 90 && i <= 180) * 100 / total;
            var oneYear = passwordDates.Count(i => i > 180 && i <= 365) * 100 / total;
            var overAYear = passwordDates.Count(i => i > 365) * 100 / total;
            // The remainder covers ages of 30 days or less plus any rounding loss from the four
            // divisions above, so the five values always add up to 100.
            var over30Days = 100 - threeMonths - sixMonths - oneYear - overAYear;

            // Slices at 0% are skipped. Each value is its percentage divided by 100.
            if (over30Days > 0)
            {
                yield return new HtmlDashboardPieChartValue($"{UIResources.lblLessThan30Days} ({over30Days}%)", over30Days / 100f, ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.Error));
            }

            if (threeMonths > 0)
            {
                yield return new HtmlDashboardPieChartValue($"{string.Format(UIResources.lblLessThanXMonths, 3)} ({threeMonths}%)", threeMonths / 100f, ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.SlateBlue));
            }

            if (sixMonths > 0)
            {
                yield return new HtmlDashboardPieChartValue($"{string.Format(UIResources.lblLessThanXMonths, 6)} ({sixMonths}%)", sixMonths / 100f, ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.Yellow));
            }

            if (oneYear > 0)
            {
                yield return new HtmlDashboardPieChartValue($"{UIResources.lblLessThanOneYear} ({oneYear}%)", oneYear / 100f, ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.Moccasin));
            }

            if (overAYear > 0)
            {
                yield return new HtmlDashboardPieChartValue($"{UIResources.lblOverAYear} ({overAYear}%)", overAYear / 100f, ImagePaletteManager.GetPaletteColorAsColor(ImagePaletteType.SteelBlue));
            }
        }

        /// <summary>
        /// Collects warnings in this order: licenses, insecure HTTP server, SQLite on a network
        /// drive, then legacy security. Each dismissible warning has a button that sends its own Id
        /// back through the dismiss action.
        /// </summary>
        private static DashboardWarning[] GenerateDashboardWarnings()
        {
            var warnings = new List<DashboardWarning>();

            // All license warnings are skipped when the option that disables them is set.
            if (!OptionManager.Options.DisableLicensesWarnings)
            {
                // Distinct collapses repeats, because GetLicenseWarnings yields one value for each
                // expired or expiring data-source license.
                var actions = GetLicenseWarnings().Distinct();

                foreach (var action in actions)
                {
                    // Starts as null and is filled only by a matching case.
                    DashboardWarning licenseWaring = null;
                    switch (action)
                    {
                        case LicenseWarningType.RdmLicenseExpired:
                        case LicenseWarningType.RdmLicenseExpiring:
                            // The Id is built from a hash of the registration serial, so a
                            // dismissal stays tied to that serial. The expired and expiring cases
                            // share this branch and this Id.
                            var idRdmLicense = $"LicensesWarning-{Cryptography.Managed.HashPassword(Encoding.UTF8.GetBytes(RegistrationManager.Serial), 10000u)}";

                            var message = RegistrationManager.GetLicenseWarningMessage(action);
                            licenseWaring = new DashboardWarning
                            {
                                Id = idRdmLicense,
                                Message = message,
                                ActionButtons = new[]
                                {
                                    new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.ShowLicenses), LinkMessage = UIResources.lblRegisterProduct },
                                    new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.DismissWarning, idRdmLicense), LinkMessage = UIResources.lblDontShowThisMessageAgain }
                                }
                            };

                            break;
                        // Data-source license warnings are built only while online. Each kind uses
                        // a fixed Id and has a button that opens data-source management.
                        case LicenseWarningType.DataSourceLicenseExpiring:
                            if (!OfflineManager.IsOffline)
                            {
                                var idDataSourceLicenseExpiring = "LicensesExpiring-EEC64947-AF55-43EA-959B-7E7E132A5C5E";
                                licenseWaring = new DashboardWarning
                                {
                                    Id = idDataSourceLicenseExpiring,
                                    Message = RegistrationManager.GetLicenseWarningMessage(action),
                                    ActionButtons = new[]
                                    {
                                        new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.ManageDataSource), LinkMessage = UIResources.lblShowLicenses },
                                        new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.DismissWarning, idDataSourceLicenseExpiring), LinkMessage = UIResources.lblDontShowThisMessageAgain }
                                    }
                                };

                            }
                            break;
                        case LicenseWarningType.DataSourceLicenseExpired:
                            if (!OfflineManager.IsOffline)
                            {
                                var idDataSourceLicenseExpired = "LicensesExpired-69EB2FF2-F983-4543-9E5B-6CBD7B4513BC";
                                licenseWaring = new DashboardWarning
                                {
                                    Id = idDataSourceLicenseExpired,
                                    Message = RegistrationManager.GetLicenseWarningMessage(action),
                                    ActionButtons = new[]
                                    {
                                        new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.ManageDataSource), LinkMessage = UIResources.lblShowLicenses },
                                        new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.DismissWarning, idDataSourceLicenseExpired), LinkMessage = UIResources.lblDontShowThisMessageAgain }
                                    }
                                };
                            }
                            break;
                    }
                    warnings.Add(licenseWaring);
                }
            }

            if (ConnectionManager.DataSource.DataSourceType == DataSourceType.RemoteDesktopManagerOnline)
            {
                if (ConnectionManager.DataSource is RDMSConnectionDataSource dataSource)
                {
                    if (dataSource.Server != null && dataSource.Server.StartsWith("http://"))
                    {
                        warnings.Add(new DashboardWarning
                        {
                            Id = $"HttpWarning-{dataSource.ID}",
                            Message = MsgResources.HttpConnectionsAreInsecureConsiderConfiguringTls,
                            ActionButtons = new[]
                            {
                                new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.OpenUrl, $"https://api.vendor.example/redirection/67e15cc2-0f73-4766-97e3-1447d1c28434;{TrackingManager.CampaignRDMS}"), LinkMessage = UIResources.lblLearnMore },
                                new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.DismissWarning, $"HttpWarning-{dataSource.ID}"), LinkMessage = UIResources.lblDontShowThisMessageAgain }
                            }
                        });
                    }
                }
            }

            if (ConnectionManager.DataSource.DataSourceType == DataSourceType.SQLite)
            {
                if (ConnectionManager.DataSource is SQLiteConnectionDataSource dataSource)
                {
                    // The expanded database path is made absolute before checking whether it lies
                    // on a network drive. This warning carries no buttons.
                    if (SQLiteHelper.IsNetworkDrive(Path.GetFullPath(dataSource.DatabasePathExpanded)))
                    {
                        warnings.Add(new DashboardWarning
                        {
                            Id = $"NetworkDriveWarning-{dataSource.ID}",
                            Message = MsgResources.UsingSQLiteOverANetworkDriveIsNotRecommended,
                        });
                    }
                }
            }

            var currentDS = ConnectionManager.DataSource;
            // Shown only to administrators, and only when the data source supports security and
            // security groups while legacy security is still enabled. Security is checked for null
            // first, so the later property reads never run on null.
            if (SecurityManager.IsAdministrator && currentDS.Security != null && currentDS.Security.IsSupported && currentDS.Security.IsSecurityGroupSupported && ConnectionManager.DataSourceSettings.UseLegacySecurity)
            {
                warnings.Add(new DashboardWarning
                {
                    Id = $"LegacySecurity-{currentDS.ID}",
                    Message = MsgResources.LegacySecurityRemovedSoon,
                    ActionButtons = new[]
                    {
                        new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.SecurityGroup), LinkMessage = UIResources.butConfigure },
                        new ActionButton { Url = ProtocolHandlerManager.GenerateUriAction(ProtocolHandlerAction.DismissWarning, $"LegacySecurity-{currentDS.ID}"), LinkMessage = UIResources.lblDontShowThisMessageAgain }
                    }
                });
            }

            return warnings.ToArray();
        }

        /// <summary>
        /// Returns one row per request still in Requested status, newest first. Returns an empty
        /// array when the data source lacks support or the lookup returns null.
        /// </summary>
        private static HtmlDashboardListValue[] GetAccessRequestsDashboardListValues()
        {
            var accessRequestList = new List<HtmlDashboardListValue>();

            if (ConnectionManager.DataSource.IsAccessRequestSupported)
            {
                // Replaces the shared static array with the full list before filtering, so it
                // holds every status, not just the pending ones.
                AccessRequests = TemporaryAccessManager.GetAccessRequests(true);

                if (AccessRequests == null)
                {
                    return Array.Empty<HtmlDashboardListValue>();
                }

                foreach (var accessRequestEntity in AccessRequests.Where(r => r.Status == AccessRequestStatus.Requested)
                    .OrderByDescending(r => r.RequestedDate))
                {
                    string details;
                    // Both versions start with the requested duration. A request made by the
                    // current user then says it is waiting; any other request names the requesting
                    // user.
                    if (TemporaryAccessManager.IsRequestedByCurrentUser(accessRequestEntity))
                    {
                        details = string.Format(UIResources.lblAccessDurationX, accessRequestEntity.RequestedDurationDisplay) + " | " +
                                  UIResources.lblWaitingProcess;
                    }
                    else
                    {
                        details = string.Format(UIResources.lblAccessDurationX, accessRequestEntity.RequestedDurationDisplay) + " | " +
                                  string.Format(UIResources.lblRequestedByX,
                                      accessRequestEntity.RequestedLoggedUserName);
                    }

                    // The title joins the localized action name with the connection found for the
                    // request's ConnectionID. The row carries approve and reject URIs keyed by the
                    // request ID.
                    accessRequestList.Add(new HtmlDashboardListValue(
                            $"{LocalizationManager.GetEnumText(accessRequestEntity.RequestedAction)} - {EngineCurrencyManager.DataSourceEngine.FindConnection(accessRequestEntity.ConnectionID)}",
                            string.Empty,
                            details, 
                            null,
                            ImageResources.GetSvgRaw(SvgNames.TemporaryAccess, ImagePaletteType.Yellow),
                            imageApproveOverride: ImageResources.GetSvgRaw(SvgNames.Accept, ImagePaletteType.SlateBlue),
                            imageRejectOverride: ImageResources.GetSvgRaw(SvgNames.Delete, ImagePaletteType.SteelBlue),
                            uriApprove: ProtocolHandlerManager.GenerateAccessRequestUri(ProtocolHandlerAction.ApproveAccessRequest, accessRequestEntity.ID),
                            uriReject: ProtocolHandlerManager.GenerateAccessRequestUri(ProtocolHandlerAction.RejectAccessRequest, accessRequestEntity.ID))
                    );
                }
            }

            return accessRequestList.ToArray();
        }

        /// <summary>
        /// Yields warning types lazily. One license can yield both expired and expiring, and the
        /// caller removes duplicates.
        /// </summary>
        private static IEnumerable<LicenseWarningType> GetLicenseWarnings()
        {
            // Create's result is checked for null, so a serial that yields no license produces no
            // warning here.
            var licorice = LicoriceLicense.Create(RegistrationManager.Serial);

            if (licorice != null)
            {
                if (licorice.IsExpired())
                {
                    yield return LicenseWarningType.RdmLicenseExpired;
                }

                if (licorice.IsExpiringSoon())
                {
                    yield return LicenseWarningType.RdmLicenseExpiring;
                }
            }

            // Data-source licenses are checked only when the user has the view-license right.
            if (SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ViewLicense))
            {
                var licenses = SecurityManager.DefaultManager.GetLicenses();
                foreach (var license in licenses)
                {
                    if (license.IsExpired)
                    {
                        yield return LicenseWarningType.DataSourceLicenseExpired;
                    }

                    if (license.ExpiringSoon)
                    {
                        yield return LicenseWarningType.DataSourceLicenseExpiring;
                    }
                }
            }
        }

        /// <summary>
        /// Only an RDMS data source yields rows; any other source returns an empty array and leaves
        /// PamCheckouts unchanged.
        /// </summary>
        private static HtmlDashboardListValue[] GetPamCheckOutDashboardListValues()
        {
            var checkOuts = new List<HtmlDashboardListValue>();

            if (ConnectionManager.DataSource is RDMSConnectionDataSource dataSource)
            {
                PamCheckouts = dataSource.GetActivePendingPamCheckouts();

                if (PamCheckouts == null)
                {
                    return Array.Empty<HtmlDashboardListValue>();
                }

                foreach (var pamCheckOut in PamCheckouts)
                {
                    HtmlDashboardListValue checkOutListValue = null;

                    // A checkout awaiting approval links to the approve action, and a check-in
                    // awaiting approval links to the dismiss action. Any other status produces no
                    // row and is skipped below.
                    if (pamCheckOut.Status == CheckoutStatus.CheckOutPendingApproval)
                    {
                        checkOutListValue = new HtmlDashboardListValue($"{string.Format(UIResources.lblPrivilegedAccountX, pamCheckOut.CredentialName)}", string.Empty, $"{string.Format(UIResources.lblRequestedByX, pamCheckOut.UserName)}", ProtocolHandlerManager.GeneratePamCheckoutUri(pamCheckOut, ProtocolHandlerAction.ApprovePamCheckout), ImageResources.GetSvgRaw(SvgNames.CheckOut, ImagePaletteType.SlateBlue));
                    }
                    else if (pamCheckOut.Status == CheckoutStatus.CheckInPendingApproval)
                    {
                        checkOutListValue = new HtmlDashboardListValue($"{string.Format(UIResources.lblPrivilegedAccountX, pamCheckOut.CredentialName)}", string.Empty, $"{string.Format(UIResources.lblRequestedByX, pamCheckOut.UserName)}", ProtocolHandlerManager.GeneratePamCheckoutUri(pamCheckOut, ProtocolHandlerAction.DismissPamCheckout), ImageResources.GetSvgRaw(SvgNames.CheckIn, ImagePaletteType.SteelBlue));
                    }

                    if (checkOutListValue != null)
                    {
                        checkOuts.Add(checkOutListValue);
                    }
                }
            }

            return checkOuts.ToArray();
        }

        /// <summary>
        /// Returns the XofY message, with a leading space and formatted with x and the item count,
        /// only when there are more items than x. For example, 73 items with x = 50 give text for
        /// 50 and 73, while 50 items, null or an empty array give an empty string.
        /// </summary>
        private static string GetXOfY(Connection[] items, int x)
        {
            if (ArrayUtils.IsNullOrEmpty(items))
            {
                return string.Empty;
            }
    
            var connectionsCount = items.Length;
    
            if (connectionsCount > x)
            {
                return " " + string.Format(MsgResources.XofY, x, connectionsCount);
            }
    
            return string.Empty;
        }
    }
}
