using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class VariableManager
    {
        public static string ExpandVariables(string value)
        {
            return VariableService.ExpandVariables(value);
        }

        public static string FormatAddhoc(string value, bool replaceHiddenValues, Connection connection)
        {
            return VariableService.FormatAddhoc(value, replaceHiddenValues, connection);
        }

        public static string ReplaceVariables(string value, Connection connection, int depth, bool replaceHiddenValues)
        {
            return VariableService.ReplaceVariables(value, connection, depth, replaceHiddenValues);
        }

        public static string ReplaceVariables(string value, Connection connection = null, bool replaceHiddenValues = false)
        {
            return VariableService.ReplaceVariables(value, connection, replaceHiddenValues);
        }

        public const string HostVariable = VariableService.HostVariable;

        public const string HostParentVariable = VariableService.HostParentVariable;

        public const string HostWithoutDomainVariable = VariableService.HostWithoutDomainVariable;

        public static Connection ApplyVariables(bool replaceHiddenValues, bool modifyOriginal, Connection connection)
        {
            return VariableService.ApplyVariables(replaceHiddenValues, modifyOriginal, connection);
        }

        public static string GetHostWithoutDomain(string host)
        {
            return VariableService.GetHostWithoutDomain(host);
        }
    }
}
