/*
 * Lists each VPN entry together with the entries linked to it, rendered through a Handlebars
 * template. GetData merges the engine's VPNs with existing sessions used as VPNs, keeps one entry
 * per ID and sorts by main group and then expanded name. Generate registers the stylesheet and
 * icon as partials plus the lookupContext helper, compiles the template resource, and gives it one
 * positional row per VPN. Each row holds the VPN's full name and an array of image markup and full
 * name pairs for its linked connections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using HandlebarsDotNet;
using System.Web;
using System.Collections;

namespace Daldevel.RemoteDesktopManager.Business.Reports
{
    public class VPNEntryUsageReportDescriptor : ReportDescriptor
    {
        #region Constructor

        public VPNEntryUsageReportDescriptor()
        {
            this.ReportID = new Guid("{DCB8FA7F-92E0-437E-85F2-8D80F21A683B}");
            this.ReportType = ReportType.VPNEntryUsage;
            this.Name = Daldevel.RemoteDesktopManager.Properties.BusinessResources.ReportType_VPNEntryUsage;
            this.SvgName = SvgNames.VPN;
            this.Category = ReportCategory.Connection;
        }

        #endregion

        #region Methods

        protected override ReportResult Generate(object data, ReportParameterInfo parameter)
        {
            if (data == null)
            {
                return new ReportResult(this, null, parameter);
            }
            // Data of any other type throws InvalidCastException here.
            var connections = (List<Connection>)data;
            var sb = new StringBuilder();
            var css = ReportDescriptor.GetCssText(ReportDescriptor.GetHtmlStyle(), this.ReportID, true);
            var image = this.GetSvgIcon();

            // The stylesheet and icon are computed on every run and registered under fixed names,
            // so the template uses the current theme's CSS.
            Handlebars.RegisterTemplate("cssText", css);
            Handlebars.RegisterTemplate("image", image);
            ReportDescriptor.HandlebarsLookup();

            // The template is compiled on every call, after the partials and helper it refers to
            // have been registered.
            var template = Handlebars.Compile(ReportService.GetResourceContent(ReportService.VPNEntryUsageReportTemplate));
            var list = new List<ArrayList>();
            foreach (var connection in connections)
            {
                // Row layout is positional: index 0 is the VPN name and index 1 the array of
                // linked-entry pairs; the template reads the items in that order.
                var temp = new ArrayList();
                var linkedConnections = EngineCurrencyManager.DataSourceEngine.FindVPNLinkedConnections(connection).Select(linkedConnection =>
                          new string[]
                          {
                              GetImageFromConnection(linkedConnection),
                              linkedConnection.NameFull,
                          }).ToArray();

                temp.Add(connection.NameFull);
                temp.Add(linkedConnections);
                list.Add(temp);
            }
            // SvgIcon carries the application tag, while the icon itself reaches the template
            // through the image partial; the first of the two headings is blank.
            var dataHandlebars = new { Title = this.Title, UIResourceReport = Properties.UIResources.mnuReport, SvgIcon = ApplicationManager.Descriptor.ApplicationTag, HeadingsTitles = new string[] { "", UIResources.lblEntry }, Body = list, NoDataToDisplay = UIResources.lblNoDataToDisplay };
            var content = template(dataHandlebars);
            sb.Append(content);
            return new ReportResult(this, sb.ToString(), parameter);
        }

        protected override object GetData(ReportParameterInfo parameter)
        {
            // Concat puts VPNs before sessions and GroupBy keeps source order, so when ID A
            // appears in both lists, the VPN copy is the one kept.
            var connections = EngineCurrencyManager.CurrentUIEngine.VPNs.Concat(EngineCurrencyManager.CurrentUIEngine.ExistingSessionAsVPNs).GroupBy(connection => connection.ID).Select(connection => connection.First()).OrderBy(connection => connection.GroupMain).ThenBy(connection => connection.NameExpanded).ToList();
            return connections;
        }

        #endregion
    }

}
