using System.Globalization;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Localizations;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The program's language: English, as the resources hold.
    /// </summary>
    public static class LocalizationService
    {
        #region Properties
        public static CultureInfo OriginalCultureInfo { get; } = CultureInfo.CurrentUICulture;

        public static LocalizationSource Source { get; } = new LocalizationSource();
        #endregion

        #region Methods
        /// <summary>
        /// The words of an enum value's name: "SharedTemplate" gives "Shared Template".
        /// </summary>
        public static string GetEnumText<T>(T enumValue)
        {
            return Regex.Replace(enumValue.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
        }
        #endregion
    }
}
