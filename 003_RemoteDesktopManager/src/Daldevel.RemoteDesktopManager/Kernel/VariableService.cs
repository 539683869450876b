using System;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Expands the variables of a text: the environment variables (%NAME%, $NAME, ${NAME}, a leading ~ for the home folder)
    /// and the entry's variables ($HOST$, $USERNAME$, $DOMAIN$, $NAME$, $PASSWORD$).
    /// </summary>
    public static class VariableService
    {
        #region Members
        private static readonly Regex UnixVariableRegex = new Regex(@"\$\{(?<name>\w+)\}|\$(?<name>[A-Za-z_]\w*)(?!\$)", RegexOptions.Compiled);
        #endregion

        #region Methods
        public static string ExpandVariables(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var result = Environment.ExpandEnvironmentVariables(value);
            result = UnixVariableRegex.Replace(result, m => Environment.GetEnvironmentVariable(m.Groups["name"].Value) ?? m.Value);
            if (result == "~" || result.StartsWith("~/", StringComparison.Ordinal))
            {
                result = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + result.Substring(1);
            }

            return result;
        }

        /// <summary>
        /// The text with the entry's variables replaced; the password only when hidden values are asked for.
        /// </summary>
        /// <summary>
        /// The host of an ad hoc entry as it is opened: its variables replaced by the values of the entry.
        /// </summary>
        public static string FormatAddhoc(string value, bool replaceHiddenValues, Connection connection)
        {
            return ReplaceVariables(value, connection, replaceHiddenValues);
        }

        /// <summary>
        /// The text with the entry's variables replaced, again in the result as long as variables remain, at most a few times.
        /// </summary>
        public static string ReplaceVariables(string value, Connection connection, int depth, bool replaceHiddenValues)
        {
            var result = ReplaceVariables(value, connection, replaceHiddenValues);
            return depth < 3 && result != value && result != null && result.Contains("$") ? ReplaceVariables(result, connection, depth + 1, replaceHiddenValues) : result;
        }

        public static string ReplaceVariables(string value, Connection connection = null, bool replaceHiddenValues = false)
        {
            if (string.IsNullOrEmpty(value) || connection == null)
            {
                return value;
            }

            var result = Replace(value, "$HOST$", ConnectionTypeService.GetHost(connection));
            result = Replace(result, "$USERNAME$", ConnectionTypeService.GetHostUserName(connection));
            result = Replace(result, "$DOMAIN$", ConnectionTypeService.GetHostDomain(connection));
            result = Replace(result, "$NAME$", connection.Name);
            if (replaceHiddenValues)
            {
                result = Replace(result, "$PASSWORD$", ConnectionTypeService.GetHostPassword(connection));
            }

            return result;
        }

        private static string Replace(string value, string variable, string replacement)
        {
            return Regex.Replace(value, Regex.Escape(variable), (replacement ?? string.Empty).Replace("$", "$$"), RegexOptions.IgnoreCase);
        }
        #endregion

        public const string HostVariable = "$HOST$";

        public const string HostParentVariable = "$PARENT_HOST$";

        public const string HostWithoutDomainVariable = "$HOST_WITHOUT_DOMAIN$";

        /// <summary>
        /// The entry with the variables of its host, name and description replaced; a copy unless <paramref name="modifyOriginal"/>.
        /// </summary>
        public static Connection ApplyVariables(bool replaceHiddenValues, bool modifyOriginal, Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            var target = modifyOriginal ? connection : connection.Copy();
            target.Host = ReplaceVariables(connection.Host, connection, replaceHiddenValues);
            target.Name = ReplaceVariables(connection.Name, connection, replaceHiddenValues);
            target.Description = ReplaceVariables(connection.Description, connection, replaceHiddenValues);
            return target;
        }

        /// <summary>
        /// The host name without its domain: "server" for "server.example.com"; an IP address stays whole.
        /// </summary>
        public static string GetHostWithoutDomain(string host)
        {
            if (string.IsNullOrEmpty(host) || System.Net.IPAddress.TryParse(host, out _))
            {
                return host;
            }

            var index = host.IndexOf('.');
            return index > 0 ? host.Substring(0, index) : host;
        }
    }
}
