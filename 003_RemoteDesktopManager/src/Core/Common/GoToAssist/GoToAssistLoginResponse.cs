/*
 * Carries the access and refresh tokens returned by a GoToAssist login.
 */
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class GoToAssistLoginResponse
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class LoginResponse {\n");
            // Each token line is written only when the token is non-empty, so a response with
            // neither token prints just the opening and closing lines.
            var accessToken = this.AccessToken;
            if (!string.IsNullOrEmpty(accessToken))
            {
                sb.AppendFormat("  accessToken: {0}\n", accessToken);
            }
            var refreshToken = this.RefreshToken;
            if (!string.IsNullOrEmpty(refreshToken))
            {
                sb.AppendFormat("  refresh_token: {0}\n", refreshToken);
            }
            sb.Append("}\n");
            return sb.ToString();
        }
    }
}
