/*
 * Produces the user activity report: a table of connection log entries for a chosen logged user,
 * rendered to HTML through a Handlebars template. GetData must run before Generate. It shows the
 * options dialog, keeps the returned LogFilter in logFilter and loads the matching entries through
 * GetLogs. Generate then formats every entry using that filter's date kind. The report is offered
 * only to administrators on an online data source that supports security groups.
 */
#region Imports

using System;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using HandlebarsDotNet;

#endregion

namespace Daldevel.RemoteDesktopManager.Business
{
    public class UserActivityReportDescriptor : LogReportDescriptor
    {
        /// <summary>
        /// Set by GetData and read by Generate for date formatting, so it carries state from the
        /// first call to the second.
        /// </summary>
        private LogFilter logFilter;

        public UserActivityReportDescriptor()
        {
            ReportID = new Guid("{6937020D-F247-4D05-8F85-62373EAADAB8}");
            ReportType = ReportType.UserActivity;
            Name = BusinessResources.ReportType_UserActivity;
            SvgName = SvgNames.SharedLog;
            Category = ReportCategory.Administration;
            CssName = "ReportAutoWrapCss";
            IsSecuritySupported = true;
        }

        /// <summary>
        /// Holds the last list loaded by GetData; Generate works on its data argument instead.
        /// </summary>
        public SortableBindingList<ConnectionLogEntity> dataTable { get; set; } 

        public string FullName { get; set; }

        public override bool IsVisible
        {
            get
            {
                // Every condition must hold: the connection manager is ready, the user is an
                // administrator, the application is not offline, and the data source's security
                // layer supports both security and security groups.
                return ConnectionManager.IsReady && SecurityManager.IsAdministrator && !OfflineManager.IsOffline 
                    && ConnectionManager.DataSource != null && ConnectionManager.DataSource.Security != null 
                    && ConnectionManager.DataSource.Security.IsSupported && ConnectionManager.DataSource.Security.IsSecurityGroupSupported;
            }
        }

        public string LoggedUserName { get; set; }

        public override string Title
        {
            get
            {
                // With FullName empty, only LoggedUserName follows the dash; otherwise the full
                // name comes first with LoggedUserName in parentheses.
                return BusinessResources.ReportType_UserActivity + " - " + (string.IsNullOrEmpty(FullName) ? LoggedUserName : FullName + " (" + LoggedUserName + ")");
            }
        }

        protected override ReportResult Generate(object data, ReportParameterInfo parameter)
        {
            // GetLogs returns null when the log query throws, which lands here and yields a result
            // with no content.
            if (data == null)
            {
                return new ReportResult(this, null, parameter);
            }

            var dataTable = (SortableBindingList<ConnectionLogEntity>)data;
            
            var sb = new StringBuilder();

            var cssText = GetCssText(GetHtmlStyle(), ReportID, true);
            var image = GetSvgIcon();

            // The partials are registered before compiling so the template's cssText and image
            // references resolve.
            Handlebars.RegisterTemplate("cssText", cssText);
            Handlebars.RegisterTemplate("image", image);
            var htmlTemplate = Handlebars.Compile(ReportService.GetResourceContent(ReportService.UserActivityReportTemplate));

            // Each entry becomes thirteen strings in the order of the headers array below. The
            // folder value gets a backslash prefix, so a group named Servers shows as \Servers.
            var rowArray = dataTable.Select(row => new[]
            {
                @"\" + LogManager.GetLogPropertyToString(row, "GroupName", logFilter.DateKind),
                LogManager.GetLogPropertyToString(row, "ConnectionName", logFilter.DateKind),
                LogManager.GetLogPropertyToString(row, "Message", logFilter.DateKind),
                LogManager.GetLogPropertyToString(row, "Prompt", logFilter.DateKind),
                LogManager.GetLogPropertyToString(row, "ClosePrompt", logFilter.DateKind),
                LogManager.GetLogPropertyToString(row, "StartDateTime", logFilter.DateKind),
                LogManager.GetLogPropertyToString(row, "EndDateTime", logFilter.DateKind),
                LogManager.GetLogPropertyToString(row, "ActiveTime", logFilter.DateKind),
                LogManager.GetLogPropertyToString(row, "Duration", logFilter.DateKind),
                LogManager.GetLogPropertyToString(row, "Username", logFilter.DateKind),
                LogManager.GetLogPropertyToString(row, "LoggedUserName", logFilter.DateKind),
                LogManager.GetLogPropertyToString(row, "MachineName", logFilter.DateKind),
                LogManager.GetLogPropertyToString(row, "ConnectionTypeName", logFilter.DateKind),
            }).ToArray();

            var htmlReport = htmlTemplate(new
            {
                title = Title,
                menu = UIResources.mnuReport,
                app = ApplicationManager.Descriptor.ApplicationTag,
                headers = new[] { UIResources.lblFolder, UIResources.lblConnection, UIResources.lblMessage, UIResources.gbOnOpenComment, UIResources.gbOnCloseComment, 
                    UIResources.gbLogDate, UIResources.gbEndDate, UIResources.gbActiveTime, UIResources.gbDuration, UIResources.gbUserName, UIResources.gbDatabaseUsername, 
                    UIResources.gbMachine, UIResources.gbConnectionType },
                rows = rowArray,
                noData = UIResources.lblNoDataToDisplay
            });

            sb.Append(htmlReport);

            return new ReportResult(this, sb.ToString(), parameter);
        }

        protected override object GetData(ReportParameterInfo parameter)
        {
            // The dialog's filter decides both which logs are fetched and how their dates are
            // rendered later.
            logFilter = UIService.ShowUserActivityReportOptions(LoggedUserName);
            dataTable = GetLogs(logFilter);
            return dataTable;
        }
    }
}
