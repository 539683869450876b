using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Daldevel.RemoteDesktopManager.Localizations
{
    /// <summary>
    /// The translated texts of the program.
    /// </summary>
    public class LocalizationSource
    {
        #region Variables
        private static readonly Type[] ResourceTypes =
        {
            typeof(Properties.UIResources),
            typeof(Properties.MsgResources),
            typeof(Properties.BusinessResources)
        };

        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        #endregion

        #region Methods
        /// <summary>
        /// The text of the resource of that name (UIResources, MsgResources, BusinessResources), or null when there is none.
        /// The program speaks English only: every culture gets the English text.
        /// </summary>
        public string GetTranslationWithNull(string name, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            lock (this.texts)
            {
                if (!this.texts.TryGetValue(name, out string text))
                {
                    text = FindResourceText(name);
                    this.texts.Add(name, text);
                }

                return text;
            }
        }

        /// <summary>
        /// The text of the resource of that name, or the name itself when there is none.
        /// </summary>
        public string GetTranslation(string name)
        {
            return this.GetTranslationWithNull(name, CultureInfo.CurrentUICulture) ?? name;
        }

        private static string FindResourceText(string name)
        {
            foreach (Type resourceType in ResourceTypes)
            {
                PropertyInfo property = resourceType.GetProperty(name, BindingFlags.Public | BindingFlags.Static);

                if (property != null && property.PropertyType == typeof(string))
                {
                    return (string)property.GetValue(null);
                }
            }

            return null;
        }
        #endregion
    }
}
