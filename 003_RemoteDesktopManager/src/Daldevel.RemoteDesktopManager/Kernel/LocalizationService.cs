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

        public static CultureInfo UICulture => CultureInfo.CurrentUICulture;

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

        /// <summary>
        /// The languages that the program offers: the system's, and English, which the resources hold.
        /// </summary>
        public static string[] LanguageCultureNames { get; } = { string.Empty, "en" };

        /// <summary>
        /// The culture name of the language chosen in the options; empty for the system's language.
        /// </summary>
        public static string CurrentLanguage => OptionService.Options.CurrentLanguage ?? string.Empty;

        /// <summary>
        /// The culture that the program started with: the language of the options when it was first asked for.
        /// </summary>
        public static CultureInfo InitialCultureInfo => initialCultureInfo ?? (initialCultureInfo = CreateCultureInfo(CurrentLanguage));

        private static CultureInfo initialCultureInfo;

        /// <summary>
        /// The culture of the name; the system's culture for an empty or unknown name.
        /// </summary>
        public static CultureInfo CreateCultureInfo(string cultureName)
        {
            if (string.IsNullOrEmpty(cultureName))
            {
                return OriginalCultureInfo;
            }

            try
            {
                return CultureInfo.GetCultureInfo(cultureName);
            }
            catch (CultureNotFoundException)
            {
                return OriginalCultureInfo;
            }
        }
    }
}
