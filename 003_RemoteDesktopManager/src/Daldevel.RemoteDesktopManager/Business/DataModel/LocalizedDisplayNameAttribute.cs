using System;
using System.ComponentModel;
using System.Reflection;

namespace Daldevel.RemoteDesktopManager.Business.DataModel
{
    /// <summary>
    /// A display name read from a static string property of a resource class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Event)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        #region Constructors
        public LocalizedDisplayNameAttribute(Type resourceType, string resourceName)
            : base(ReadResource(resourceType, resourceName))
        {
        }
        #endregion

        #region Methods
        internal static string ReadResource(Type resourceType, string resourceName)
        {
            var property = resourceType.GetProperty(resourceName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            return property?.GetValue(null, null) as string ?? resourceName;
        }
        #endregion
    }
}
