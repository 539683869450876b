using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Marks a settings view as the editor of the entries of the given type descriptor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class EditorForTypeDescriptorAttribute : Attribute
    {
        #region Constructors
        public EditorForTypeDescriptorAttribute(Type typeDescriptorType)
        {
            this.TypeDescriptorType = typeDescriptorType;
        }
        #endregion

        #region Properties
        public Type TypeDescriptorType { get; }
        #endregion
    }
}
