using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Views
{
    /// <summary>
    /// The list of the templates (the local ones and the ones that the data source shares) that the user picks from, filtered by name and kind.
    /// </summary>
    public class TemplatesView : ScrolledWindow
    {
        #region Constants
        private const int COLUMN_IMAGE = 0;
        private const int COLUMN_NAME = 1;
        private const int COLUMN_TEMPLATE = 2;
        #endregion

        #region Variables
        private readonly ListStore store = new ListStore(typeof(Gdk.Pixbuf), typeof(string), typeof(object));
        private readonly TreeView treeTemplates;
        private string filter;
        private bool showLocalTemplates = true;
        private bool showSharedTemplates = true;
        private Connection[] templates;
        #endregion

        #region Constructors
        public TemplatesView()
        {
            this.ShadowType = ShadowType.In;
            this.HeightRequest = 250;

            this.treeTemplates = new TreeView(this.store) { HeadersVisible = false };
            var column = new TreeViewColumn();
            var imageRenderer = new CellRendererPixbuf();
            var nameRenderer = new CellRendererText();
            column.PackStart(imageRenderer, false);
            column.PackStart(nameRenderer, true);
            column.AddAttribute(imageRenderer, "pixbuf", COLUMN_IMAGE);
            column.AddAttribute(nameRenderer, "text", COLUMN_NAME);
            this.treeTemplates.AppendColumn(column);

            this.Add(this.treeTemplates);
            this.ShowAll();
        }
        #endregion

        #region Properties
        public Connection CurrentTemplate => this.SelectedTemplates.FirstOrDefault();

        public string Filter
        {
            get => this.filter;
            set
            {
                this.filter = value;
                this.LoadList();
            }
        }

        public bool HideCredentialTemplates { get; set; }

        public bool MultiSelect
        {
            get => this.treeTemplates.Selection.Mode == SelectionMode.Multiple;
            set => this.treeTemplates.Selection.Mode = value ? SelectionMode.Multiple : SelectionMode.Single;
        }

        public bool OnlyShowGroupTemplates { get; set; }

        public bool OnlyShowRDPTemplates { get; set; }

        public Guid[] SelectedTemplatesID
        {
            get => this.SelectedTemplates.Select(t => t.ID).ToArray();
            set
            {
                this.treeTemplates.Selection.UnselectAll();
                if (value == null)
                {
                    return;
                }

                this.store.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, COLUMN_TEMPLATE) is Connection template && value.Contains(template.ID))
                    {
                        this.treeTemplates.Selection.SelectIter(iter);
                    }

                    return false;
                });
            }
        }

        /// <summary>
        /// The templates to choose from; when none are given, the local and shared templates.
        /// </summary>
        public Connection[] Templates
        {
            get => this.templates ?? this.GetAvailableTemplates();
            set
            {
                this.templates = value;
                this.LoadList();
            }
        }

        public bool UseInHostEntryOnly { get; set; }

        public bool UseInSessionToolOnly { get; set; }

        private Connection[] SelectedTemplates
        {
            get
            {
                var selected = new List<Connection>();
                foreach (TreePath path in this.treeTemplates.Selection.GetSelectedRows())
                {
                    if (this.store.GetIter(out TreeIter iter, path) && this.store.GetValue(iter, COLUMN_TEMPLATE) is Connection template)
                    {
                        selected.Add(template);
                    }
                }

                return selected.ToArray();
            }
        }
        #endregion

        #region Methods
        public void HideLocalTemplates()
        {
            this.showLocalTemplates = false;
            this.LoadList();
        }

        public void HideSharedTemplates()
        {
            this.showSharedTemplates = false;
            this.LoadList();
        }

        public void RefreshTemplates()
        {
            this.LoadList();
        }

        private Connection[] GetAvailableTemplates()
        {
            IEnumerable<Connection> available = Enumerable.Empty<Connection>();

            if (this.showLocalTemplates)
            {
                available = available.Concat(TemplateService.LocalTemplates);
            }

            if (this.showSharedTemplates)
            {
                available = available.Concat(TemplateService.GetSharedTemplates());
            }

            return available.ToArray();
        }

        private bool IsShown(Connection template)
        {
            if (this.HideCredentialTemplates && template.ConnectionType == ConnectionType.Credential)
            {
                return false;
            }

            if (this.OnlyShowGroupTemplates && template.ConnectionType != ConnectionType.Group)
            {
                return false;
            }

            if (this.OnlyShowRDPTemplates && template.ConnectionType != ConnectionType.RDPConfigured)
            {
                return false;
            }

            return string.IsNullOrEmpty(this.filter) || (template.Name ?? string.Empty).IndexOf(this.filter, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void LoadList()
        {
            Guid[] selected = this.SelectedTemplatesID;
            this.store.Clear();

            foreach (Connection template in this.Templates.Where(this.IsShown).OrderBy(t => t.Name, StringComparer.OrdinalIgnoreCase))
            {
                this.store.AppendValues(ImageService.GetSmallImage(template).ToPixbuf(), template.Name, template);
            }

            this.SelectedTemplatesID = selected;
        }
        #endregion
    }
}
