using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.DataModel
{
    /// <summary>
    /// A description read from a static string property of a resource class.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        #region Constructors
        public LocalizedDescriptionAttribute(Type resourceType, string resourceName)
            : base(LocalizedDisplayNameAttribute.ReadResource(resourceType, resourceName))
        {
        }
        #endregion
    }
}
