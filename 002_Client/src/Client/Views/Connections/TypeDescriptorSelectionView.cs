using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// Shows the type of the entry being edited (its image and name) at the top of its settings window.
    /// </summary>
    public class TypeDescriptorSelectionView : Box, ITypeDescriptorSelection
    {
        #region Fields
        [Builder.Object] private readonly Image imgType;
        [Builder.Object] private readonly Label lblType;
        private readonly List<IConnectionTypeDescriptor> descriptors = new List<IConnectionTypeDescriptor>();
        private Daldevel.Drawing.Image image;
        #endregion

        #region Constructors
        public TypeDescriptorSelectionView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private TypeDescriptorSelectionView(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        public bool AllowChangeType { get; set; }

        public IConnectionTypeDescriptor[] Descriptors => this.descriptors.ToArray();

        public bool DisableChangeTypes { get; set; }

        public Widget FrameUserControl { get; set; }

        public Daldevel.Drawing.Image Image
        {
            get => this.image;
            set
            {
                this.image = value;
                this.imgType.Pixbuf = value?.ToPixbuf();
            }
        }

        public int SubMode { get; set; }

        public string Text
        {
            get => this.lblType.Text;
            set => this.lblType.Text = value ?? string.Empty;
        }

        public IConnectionTypeDescriptor TypeDescriptor { get; set; }
        #endregion

        #region Methods
        public void LoadDescriptors(IConnectionTypeDescriptor[] typeDescriptors)
        {
            this.descriptors.Clear();
            this.descriptors.AddRange(typeDescriptors ?? Array.Empty<IConnectionTypeDescriptor>());
        }
        #endregion
    }
}
