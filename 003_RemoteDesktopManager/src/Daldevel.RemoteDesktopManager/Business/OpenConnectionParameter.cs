namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How an entry is to be opened.
    /// </summary>
    public class OpenConnectionParameter
    {
        #region Constructors
        public OpenConnectionParameter(OpenConnectionMode mode)
        {
            this.Mode = mode;
        }
        #endregion

        #region Properties
        public Connection LogConnectionOverride { get; set; }

        public string LogMessageOverride { get; set; }

        public OpenConnectionMode Mode { get; set; }
        #endregion

        public bool FocusApplication { get; set; }
    }
}
