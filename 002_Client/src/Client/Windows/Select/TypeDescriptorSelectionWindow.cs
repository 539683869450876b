using System;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Client.Windows.Select
{
    /// <summary>
    /// Picks another type for the entry being edited, among the types of its family.
    /// </summary>
    public class TypeDescriptorSelectionWindow : BaseModalDialog
    {
        #region Constants
        private const int COLUMN_NAME = 0;
        private const int COLUMN_DESCRIPTOR = 1;
        #endregion

        #region Fields
        [Builder.Object] private readonly ListStore storeDescriptors;
        [Builder.Object] private readonly TreeView tvDescriptors;
        [Builder.Object] private readonly Button btnOk;
        #endregion

        #region Constructors
        public TypeDescriptorSelectionWindow(ConnectionType connectionType, IConnectionTypeDescriptor currentDescriptor) : this(connectionType, currentDescriptor, BuilderHelper.CreateBuilder())
        {
        }

        private TypeDescriptorSelectionWindow(ConnectionType connectionType, IConnectionTypeDescriptor currentDescriptor, Builder builder) : base(builder.GetRawOwnedObject("TypeDescriptorSelectionWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            var family = DescriptorService.CreateAll<BaseConnectionTypeDescriptor>()
                .Where(d => d.ConnectionType == connectionType && !string.IsNullOrEmpty(d.Name))
                .OrderBy(d => d.Name)
                .ToArray();

            foreach (var descriptor in family)
            {
                TreeIter iter = this.storeDescriptors.AppendValues(descriptor.Name, descriptor);

                if (currentDescriptor != null && descriptor.GetType() == currentDescriptor.GetType())
                {
                    this.tvDescriptors.Selection.SelectIter(iter);
                }
            }

            this.OnSelectionChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Properties
        public IConnectionTypeDescriptor SelectedDescriptor
        {
            get
            {
                return this.tvDescriptors.Selection.GetSelected(out TreeIter iter)
                    ? this.storeDescriptors.GetValue(iter, COLUMN_DESCRIPTOR) as IConnectionTypeDescriptor
                    : null;
            }
        }
        #endregion

        #region Methods
        private void OnSelectionChanged(object sender, EventArgs args)
        {
            this.btnOk.Sensitive = this.SelectedDescriptor != null;
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            if (this.SelectedDescriptor != null)
            {
                this.Respond(ResponseType.Ok);
            }
        }
        #endregion
    }
}
