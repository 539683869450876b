/*
 * Gives the application the active UI culture, the original and initial cultures, the localization
 * source and helpers for localized enum text and culture creation, all read from
 * LocalizationService. LanguageInfos is the only member with logic: it wraps each culture name
 * from the service in this file's nested LanguageInfo type. It does this again on every read.
 */
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Localizations;
using System.Globalization;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class LocalizationManager
    {
        internal static CultureInfo OriginalCultureInfo => LocalizationService.OriginalCultureInfo;

        internal static LocalizationSource Source => LocalizationService.Source;

        internal static CultureInfo UICulture => LocalizationService.UICulture;

        /// <summary>
        /// Generic over the enum type, so the caller's T is passed on to the service unchanged.
        /// </summary>
        internal static string GetEnumText<T>(T enumValue)
        {
          return LocalizationService.GetEnumText<T>(enumValue);
        }

        internal static string CurrentLanguage => LocalizationService.CurrentLanguage;

        internal static CultureInfo InitialCultureInfo => LocalizationService.InitialCultureInfo;

        /// <summary>
        /// Array.ConvertAll runs on every read, so each access gives a new array with new
        /// LanguageInfo objects, in the same order as LanguageCultureNames; with three culture
        /// names, three objects are made each time.
        /// </summary>
        internal static LanguageInfo[] LanguageInfos => System.Array.ConvertAll(LocalizationService.LanguageCultureNames, cultureName => new LanguageInfo(cultureName));

        internal static CultureInfo CreateCultureInfo(string cultureName) => LocalizationService.CreateCultureInfo(cultureName);

        /// <summary>
        /// Sealed subclass with the same name as Kernel.LanguageInfo, so inside this class the
        /// plain name refers to this nested type; it only passes the culture name to the base
        /// constructor.
        /// </summary>
        internal sealed class LanguageInfo : Kernel.LanguageInfo
        {
            internal LanguageInfo(string cultureName) : base(cultureName)
            {
            }
        }
    }
}
