using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Connections
{
    /// <summary>
    /// Makes the settings view of an entry's type (or VPN type): the view marked as the editor of its type descriptor ([EditorForTypeDescriptor]).
    /// </summary>
    public class SettingsViewFactory
    {
        #region Fields
        private Dictionary<Type, Type> editors;
        #endregion

        #region Properties
        /// <summary>
        /// The view type that edits each descriptor type.
        /// </summary>
        private Dictionary<Type, Type> Editors
        {
            get
            {
                if (this.editors == null)
                {
                    this.editors = new Dictionary<Type, Type>();

                    foreach (Type viewType in typeof(SettingsViewFactory).Assembly.GetTypes().Where(t => typeof(Gtk.Widget).IsAssignableFrom(t) && !t.IsAbstract))
                    {
                        foreach (EditorForTypeDescriptorAttribute attribute in viewType.GetCustomAttributes<EditorForTypeDescriptorAttribute>(false))
                        {
                            this.editors[attribute.TypeDescriptorType] = viewType;
                        }
                    }
                }

                return this.editors;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Whether a settings view edits entries of the descriptor's kind.
        /// </summary>
        public bool HasEditor(object descriptor)
        {
            return this.EditorOf(descriptor) != null;
        }

        public Gtk.Widget Create(object descriptor, Connection connection)
        {
            Type viewType = this.EditorOf(descriptor);
            return viewType == null ? null : (Gtk.Widget)Activator.CreateInstance(viewType, connection);
        }

        /// <summary>
        /// The view type that edits the descriptor: the editor of its type or of the nearest base type that has one; null when none does.
        /// </summary>
        private Type EditorOf(object descriptor)
        {
            for (Type descriptorType = descriptor?.GetType(); descriptorType != null; descriptorType = descriptorType.BaseType)
            {
                if (this.Editors.TryGetValue(descriptorType, out Type viewType))
                {
                    return viewType;
                }
            }

            return null;
        }
        #endregion
    }
}
