namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The least counts of characters of each kind that a password must have.
    /// </summary>
    public class PasswordComplexity
    {
        public int MinimumLengthCount { get; set; }

        public int MinimumLowerCaseCount { get; set; }

        public int MinimumUpperCaseCount { get; set; }

        public int MinimumNumericCount { get; set; }

        public int MinimumSymbolCount { get; set; }
    }
}
