/*
 * Security report that renders shared connection log entries as a single HTML table. Generate
 * expects the data to be a SortableBindingList of ConnectionLogEntity, writes the page header and
 * title section, then a sixteen-column table with one row per entry, then the footer. Each cell is
 * text that LogManager produces from an entity property named by string, with dates formatted
 * according to the filter's DateKind. IsVisible offers the report only when the data source is
 * online and supports security groups and the user holds the report right.
 */
using System;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business.Reports
{
    public class SharedConnectionLogReportDescriptor : ReportDescriptor
    {
        #region Variables

        /// <summary>
        /// A filter with default settings; only its DateKind is read, and it decides how date and
        /// time cells are formatted.
        /// </summary>
        LogFilter logFilter = new LogFilter();

        #endregion

        #region Constructor

        public SharedConnectionLogReportDescriptor() 
        {
            // Fixed ID under which a per-report CSS option is looked up by GetCssText.
            this.ReportID = new Guid("{4CBD2641-EDFE-4D19-BD64-236FE246FDB4}");
            this.ReportType = ReportType.SharedConnectionLog;
            this.Name = Daldevel.RemoteDesktopManager.Properties.BusinessResources.ReportType_SharedConnectionLog;
            this.SvgName = SvgNames.SharedLog;
            this.Category = ReportCategory.Security;
            // Marks the report as one that exports hidden columns, supports security and uses the
            // auto-wrapping CSS.
            this.ExportInvisibleColumns = true;
            this.IsSecuritySupported = true;
            this.CssName = "ReportAutoWrapCss";
        }

        #endregion

        #region Properties

        public SortableBindingList<ConnectionLogEntity> dataTable { get; set; }

        public override bool IsVisible
        {
            get
            {
                // Every condition must hold; the && chain short-circuits, so DataSource and
                // Security are checked for null before their members are read.
                return ConnectionManager.IsReady &&
                   !OfflineManager.IsOffline && 
                   SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.Report) && 
                   ConnectionManager.DataSource != null &&
                   ConnectionManager.DataSource.Security != null &&
                   ConnectionManager.DataSource.Security.IsSupported &&
                   ConnectionManager.DataSource.Security.IsSecurityGroupSupported;
            }
        }

        #endregion

        #region Methods

        protected override ReportResult Generate(object data, ReportParameterInfo parameter)
        {
            // No data gives a result without content, which callers treat as nothing to show.
            if (data == null)
                return new ReportResult(this, null, parameter);

            // Data of any other type throws InvalidCastException here.
            var dataTable = (SortableBindingList<ConnectionLogEntity>)data;
            var sb = new StringBuilder();
            ReportDescriptor.HtmlHeader(sb, this.Title, this.ReportID);
            this.WriteTitleSection(sb);

            // Item container identified by "Header" plus the application tag; WriteItemContentEnd
            // below closes it.
            HtmlExportService.WriteItemContentStart("Header" + ApplicationManager.Descriptor.ApplicationTag, sb);
            {
                // The header captions and each row array are matched by position, sixteen each:
                // the fifth caption (log date) sits over StartDateTime and the last over ID, so
                // adding or moving a column means changing both arrays in the same way.
                sb.Append(HtmlExportService.GetRowTable(new string[] { Daldevel.RemoteDesktopManager.Properties.UIResources.lblFolder, Daldevel.RemoteDesktopManager.Properties.UIResources.lblConnection, Daldevel.RemoteDesktopManager.Properties.UIResources.gbVault, Daldevel.RemoteDesktopManager.Properties.UIResources.lblMessage, Daldevel.RemoteDesktopManager.Properties.UIResources.gbLogDate, Daldevel.RemoteDesktopManager.Properties.UIResources.gbEndDate, Daldevel.RemoteDesktopManager.Properties.UIResources.gbActiveTime, Daldevel.RemoteDesktopManager.Properties.UIResources.gbDuration, Daldevel.RemoteDesktopManager.Properties.UIResources.gbUserName, Daldevel.RemoteDesktopManager.Properties.UIResources.gbDatabaseUsername, Daldevel.RemoteDesktopManager.Properties.UIResources.gbTicketNumber, Daldevel.RemoteDesktopManager.Properties.UIResources.gbMachine, Daldevel.RemoteDesktopManager.Properties.UIResources.gbConnectionType, Daldevel.RemoteDesktopManager.Properties.UIResources.gbOnOpenComment, Daldevel.RemoteDesktopManager.Properties.UIResources.gbOnCloseComment, Daldevel.RemoteDesktopManager.Properties.UIResources.gbConnectionLogID }, dataTable.Select(row =>
                    {
                        // The group path gets a leading backslash, so a group "Servers" shows as
                        // \Servers.
                        return new string[] { "\\" + LogManager.GetLogPropertyToString(row, "GroupName", logFilter.DateKind), LogManager.GetLogPropertyToString(row, "ConnectionName", logFilter.DateKind), LogManager.GetLogPropertyToString(row, "RepositoryName", logFilter.DateKind), LogManager.GetLogPropertyToString(row, "Message", logFilter.DateKind),
                        LogManager.GetLogPropertyToString(row, "StartDateTime", logFilter.DateKind), LogManager.GetLogPropertyToString(row, "EndDateTime", logFilter.DateKind), LogManager.GetLogPropertyToString(row, "ActiveTime", logFilter.DateKind), LogManager.GetLogPropertyToString(row, "Duration", logFilter.DateKind),
                        LogManager.GetLogPropertyToString(row, "Username", logFilter.DateKind), LogManager.GetLogPropertyToString(row, "LoggedUserName", logFilter.DateKind), LogManager.GetLogPropertyToString(row, "TicketNumber", logFilter.DateKind), LogManager.GetLogPropertyToString(row, "MachineName", logFilter.DateKind), 
                        LogManager.GetLogPropertyToString(row, "ConnectionTypeName", logFilter.DateKind), LogManager.GetLogPropertyToString(row, "Prompt", logFilter.DateKind), LogManager.GetLogPropertyToString(row, "ClosePrompt", logFilter.DateKind), LogManager.GetLogPropertyToString(row, "ID", logFilter.DateKind)};
                    }).ToArray(), true));
            }
            HtmlExportService.WriteItemContentEnd(sb);

            ReportDescriptor.HtmlFooter(sb);
            return new ReportResult(this, sb.ToString(), parameter);
        }

        protected override object GetData(ReportParameterInfo parameter)
        {
            return null;
        }

        /// <summary>
        /// Administrators pass at once; anyone else needs a ConnectionID that the data source
        /// engine can find. A DBNull value converts to an empty string and is therefore refused.
        /// </summary>
        private bool HasAccess(DataRow dataRow)
        {
            if (SecurityManager.IsAdministrator)
                return true;

            var connectionID = dataRow["ConnectionID"].ToString();
            if (string.IsNullOrEmpty(connectionID))
                return false;

            return EngineCurrencyManager.DataSourceEngine.FindConnection(connectionID) != null;
        }

        #endregion
    }
}
