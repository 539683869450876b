using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Localizations;
using System.Globalization;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class LocalizationManager
    {
        internal static CultureInfo OriginalCultureInfo => LocalizationService.OriginalCultureInfo;

        internal static LocalizationSource Source => LocalizationService.Source;

        internal static string GetEnumText<T>(T enumValue)
        {
          return LocalizationService.GetEnumText<T>(enumValue);
        }
    }
}
