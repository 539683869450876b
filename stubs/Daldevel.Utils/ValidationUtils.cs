// Stand-in for ValidationUtils of the maker's Daldevel.Utils library, which can't be had here: the members that the code calls.
using System.Net.Mail;

namespace Daldevel.Utils
{
    public static class ValidationUtils
    {
        #region Methods
        /// <summary>
        /// Whether the text is one plain email address (name@domain).
        /// </summary>
        public static bool IsValidEmailAddress(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            try
            {
                var address = new MailAddress(value);
                return address.Address == value.Trim() && address.Host.Contains(".");
            }
            catch (System.FormatException)
            {
                return false;
            }
        }
        #endregion
    }
}
