using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Creates one instance of each concrete descriptor class of a kind found in the program.
    /// </summary>
    internal static class DescriptorService
    {
        #region Methods
        internal static T[] CreateAll<T>()
        {
            return typeof(T).Assembly.GetTypes()
                .Where(t => typeof(T).IsAssignableFrom(t) && t != typeof(T) && !t.IsAbstract && !t.IsInterface && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (T)Activator.CreateInstance(t))
                .ToArray();
        }
        #endregion

        /// <summary>
        /// The descriptor of a kind of entry and its sub type (no sub type matches an empty one).
        /// </summary>
        internal static T Find<T>(T[] descriptors, int typeValue, string subType) where T : Business.BaseConnectionTypeDescriptor
        {
            return descriptors.FirstOrDefault(d => d.TypeValue == typeValue && string.Equals(d.SubType ?? string.Empty, subType ?? string.Empty, StringComparison.OrdinalIgnoreCase));
        }
    }
}
