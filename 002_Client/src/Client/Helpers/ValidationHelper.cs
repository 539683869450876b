using System;
using Daldevel.RemoteDesktopManager.Properties;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Helpers
{
    /// <summary>
    /// Checks of what the user typed, telling the user what is wrong.
    /// </summary>
    public static class ValidationHelper
    {
        #region Methods
        /// <summary>
        /// Whether the text is an absolute http or https URL; if not, the user is told.
        /// </summary>
        public static bool IsValidWebUrlWithMessage(string url)
        {
            if (Uri.TryCreate(url?.Trim(), UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return true;
            }

            UIManager.ShowErrorMessage(MsgResources.TheUrlIsNotValid);
            return false;
        }
        #endregion
    }
}
