using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.DataModel
{
    /// <summary>
    /// A category read from a static string property of a resource class.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        #region Constructors
        public LocalizedCategoryAttribute(Type resourceType, string resourceName)
            : base(LocalizedDisplayNameAttribute.ReadResource(resourceType, resourceName))
        {
        }
        #endregion
    }
}
