/*
 * Builds the SQL permission report for one user as HTML. GetData asks the data source's security
 * layer for the permissions of UserName. Generate turns the returned entity into sorted role and
 * grant rows and passes them to a Handlebars template along with the report's CSS and icon. Title
 * combines the report label with FullName and UserName, so set both properties before the report
 * runs.
 */
#region Imports

using System;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using HandlebarsDotNet;

#endregion

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SQLPermissionReportDescriptor : LogReportDescriptor
    {
        public SQLPermissionReportDescriptor()
        {
            ReportID = new Guid("{65690bfb-3f4a-4804-b2e4-87cb95e472f7}");
            ReportType = ReportType.SQLPermissionReport;
            Name = BusinessResources.ReportType_SQLPermission;
            SvgName = SvgNames.SQLPermission;
            Category = ReportCategory.Security;
            CssName = "ReportAutoWrapCss";
            IsSecuritySupported = false;
        }
        
        public string FullName { get; set; }

        /// <summary>
        /// Always false, whatever the data source or user.
        /// </summary>
        public override bool IsVisible
        {
            get
            {
                return false;
            }
        }

        public override string Title
        {
            get
            {
                // Produces the label, a dash, FullName and then UserName in parentheses; a null
                // property appears as empty text.
                return UIResources.gbSQLPermissionReport + " - " + FullName + " (" + UserName + ")";
            }
        }

        public string UserName { get; set; }

        protected override ReportResult Generate(object data, ReportParameterInfo parameter)
        {
            if (data == null)
            {
                return new ReportResult(this, null, parameter);
            }

            // A payload that is not an SQLPermissionEntity yields a result with no content, the
            // same as null data.
            if (!(data is SQLPermissionEntity entity))
            {
                return new ReportResult(this, null, parameter);
            }
            
            var grantDataTable = new SortableBindingList<SQLPermissionGrantEntity>(entity.Grants);
            var roleDataTable = new SortableBindingList<SQLPermissionRoleEntity>(entity.Roles);

            var sb = new StringBuilder();

            var cssText = GetCssText(GetHtmlStyle(), ReportID, true);
            var image = GetSvgIcon();

            // Both partials are registered on the shared Handlebars environment before the
            // template is compiled and rendered. This lets the template's cssText and image
            // references resolve to this report's style and icon.
            Handlebars.RegisterTemplate("cssText", cssText);
            Handlebars.RegisterTemplate("image", image);
            var htmlTemplate = Handlebars.Compile(ReportService.GetResourceContent(ReportService.SQLPermissionReportTemplate));

            // Grants sort by object, then permission, then state. Each row becomes six strings in
            // the same order as grantHeaders, so the two lists must change together.
            var grantRowArray = grantDataTable.OrderBy(t => t.DatabaseObject).ThenBy(t => t.Permission).ThenBy(t => t.State)
                .Select(row => new[]
                {
                    row.Username, 
                    row.DatabaseObject, 
                    row.Permission, 
                    row.State, 
                    row.Statement,
                    row.ReverseStatement
                }).ToArray();
            
            var htmlReport = htmlTemplate(new
            {
                title = Title,
                menu = UIResources.mnuReport,
                app = ApplicationManager.Descriptor.ApplicationTag,
                hasRole = !ArrayUtils.IsNullOrEmpty(entity.Roles),
                roleIcon = ImageResources.GetSvgRaw(SvgNames.SQLPermission, ImagePaletteType.RoleColor),
                roleHeaders = new[]
                {
                    UIResources.lblRole, 
                    UIResources.lblUserName, 
                },
                roleRows = roleDataTable.OrderBy(r => r.Role).Select(row => new[]
                {
                    row.Role, 
                    row.Username
                }).ToArray(),
                grantIcon = ImageResources.GetSvgRaw(SvgNames.SQLPermission, ImagePaletteType.RoleColor),
                grantHeaders = new[]
                {
                    UIResources.lblUserName, 
                    UIResources.lblObject, 
                    UIResources.lblPermission, 
                    UIResources.lblState, 
                    UIResources.lblGrantDeny,
                    UIResources.lblRevoke
                },
                grantRow = grantRowArray,
                noData = UIResources.lblNoDataToDisplay
            });

            sb.Append(htmlReport);

            return new ReportResult(this, sb.ToString(), parameter);
        }

        protected override object GetData(ReportParameterInfo parameter)
        {
            return ConnectionManager.DataSource.Security.GetSQLPermissionsForUser(UserName);
        }
    }
}
