using System.Collections.Generic;
using System.Globalization;

namespace Daldevel.RemoteDesktopManager.Localizations
{
    /// <summary>
    /// The translated texts of the program.
    /// </summary>
    public class LocalizationSource
    {
        #region Variables
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        #endregion

        #region Methods
        /// <summary>
        /// The text kept under the name, or null when none is. The program speaks English only: every culture gets the English text.
        /// </summary>
        public string GetTranslationWithNull(string name, CultureInfo culture)
        {
            if (name == null)
            {
                return null;
            }

            lock (this.texts)
            {
                return this.texts.TryGetValue(name, out string text) ? text : null;
            }
        }

        /// <summary>
        /// Keeps the text of a name (a widget's name in the Glade files), the first one given.
        /// </summary>
        public void AddTranslation(string name, string text)
        {
            if (name == null || text == null)
            {
                return;
            }

            lock (this.texts)
            {
                if (!this.texts.ContainsKey(name))
                {
                    this.texts.Add(name, text);
                }
            }
        }
        #endregion
    }
}
