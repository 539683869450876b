using System;
using System.Globalization;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The countries that a contact's address can name, in English, sorted, from the regions that the system knows.
    /// </summary>
    public static class CountryManager
    {
        #region Fields
        private static CountryInfo[] countries;
        #endregion

        #region Properties
        public static CountryInfo[] Countries => countries ?? (countries = LoadCountries());
        #endregion

        #region Methods
        private static CountryInfo[] LoadCountries()
        {
            return CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(culture =>
                {
                    try
                    {
                        return new RegionInfo(culture.Name).EnglishName;
                    }
                    catch (ArgumentException)
                    {
                        return null;
                    }
                })
                .Where(name => !string.IsNullOrEmpty(name))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase)
                .Select(name => new CountryInfo { CountryName = name })
                .ToArray();
        }
        #endregion
    }
}
