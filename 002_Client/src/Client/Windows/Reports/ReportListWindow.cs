using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Linq;

namespace Client.Windows.Reports
{
    /// <summary>
    /// Lists the reports that the application can run and returns the one chosen.
    /// </summary>
    public class ReportListWindow : BaseModalDialog
    {
        #region Constants

        private const int TITLE_COL_INDEX = 0;
        private const int DESCRIPTION_COL_INDEX = 1;
        private const int OBJECT_COL_INDEX = 2;

        #endregion

        #region Variables

        [Builder.Object] private readonly Button btnOk;
        [Builder.Object] private readonly TreeView tvReports;

        #endregion

        #region Constructor

        public ReportListWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private ReportListWindow(Builder builder) : base(builder.GetRawOwnedObject("ReportListWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            var store = new ListStore(typeof(string), typeof(string), typeof(ReportDescriptor));
            this.tvReports.AppendColumn(UIResources.gbReport, new CellRendererText(), "text", TITLE_COL_INDEX);
            this.tvReports.AppendColumn(UIResources.gbDescription, new CellRendererText(), "text", DESCRIPTION_COL_INDEX);

            foreach (ReportDescriptor descriptor in GetReportDescriptors())
            {
                store.AppendValues(descriptor.Title, descriptor.Description, descriptor);
            }

            this.tvReports.Model = store;
            this.btnOk.Sensitive = false;
        }

        #endregion

        #region Properties

        public ReportDescriptor ReportDescriptor { get; private set; }

        #endregion

        #region Methods

        private static ReportDescriptor[] GetReportDescriptors()
        {
            return typeof(ReportDescriptor).Assembly.GetTypes()
                .Where(t => typeof(ReportDescriptor).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(System.Type.EmptyTypes) != null)
                .Select(t => (ReportDescriptor)Activator.CreateInstance(t))
                .Where(d => d.IsVisible)
                .OrderBy(d => d.Category)
                .ThenBy(d => d.Title, StringComparer.CurrentCultureIgnoreCase)
                .ToArray();
        }

        #endregion

        #region UI Events

        private void OnCancel(object sender, EventArgs args)
        {
            this.ReportDescriptor = null;
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (this.ReportDescriptor == null)
            {
                return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            this.OnOk(sender, args);
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            this.ReportDescriptor = this.tvReports.Selection.GetSelected(out ITreeModel model, out TreeIter iter)
                ? model.GetValue(iter, OBJECT_COL_INDEX) as ReportDescriptor
                : null;

            this.btnOk.Sensitive = this.ReportDescriptor != null;
        }

        #endregion
    }
}
