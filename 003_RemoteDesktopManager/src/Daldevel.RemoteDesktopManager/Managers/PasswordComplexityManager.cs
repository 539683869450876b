using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PasswordComplexityManager
    {
        #region Methods
        /// <summary>
        /// Whether the password has at least the length and the counts of characters of each kind that the complexity asks for.
        /// </summary>
        public static bool CheckPasswordComplexity(string password, PasswordComplexity complexity)
        {
            if (complexity == null)
            {
                return true;
            }

            password = password ?? string.Empty;

            return password.Length >= complexity.MinimumLengthCount
                && password.Count(char.IsLower) >= complexity.MinimumLowerCaseCount
                && password.Count(char.IsUpper) >= complexity.MinimumUpperCaseCount
                && password.Count(char.IsDigit) >= complexity.MinimumNumericCount
                && password.Count(c => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c)) >= complexity.MinimumSymbolCount;
        }
        #endregion
    }
}
