namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// A language that the program can be shown in: its culture name ("" for the system's language) and the name it is listed under.
    /// </summary>
    public class LanguageInfo
    {
        #region Constructors
        public LanguageInfo(string cultureName)
        {
            this.CultureName = cultureName ?? string.Empty;
        }
        #endregion

        #region Properties
        public string CultureName { get; }
        #endregion

        #region Methods
        public override string ToString()
        {
            return string.IsNullOrEmpty(this.CultureName) ? "(Default)" : LocalizationService.CreateCultureInfo(this.CultureName).NativeName;
        }
        #endregion
    }
}
