using System;
using System.Linq;
using System.Reflection;

namespace Client.Helpers
{
    /// <summary>
    /// Finds the resources embedded in the program.
    /// </summary>
    public static class ResourceHelper
    {
        #region Methods
        /// <summary>
        /// The full name of the embedded resource whose name ends with the qualified name given (e.g. "Resources.Images.X.ico"),
        /// or the name that it would have under the assembly's name when it is not embedded.
        /// </summary>
        public static string GetFullResourceNameFromQualifiedName(string qualifiedName)
        {
            Assembly assembly = typeof(ResourceHelper).Assembly;
            string fullName = assembly.GetManifestResourceNames().FirstOrDefault(name => name == qualifiedName || name.EndsWith("." + qualifiedName, StringComparison.Ordinal));
            return fullName ?? assembly.GetName().Name + "." + qualifiedName;
        }
        #endregion
    }
}
