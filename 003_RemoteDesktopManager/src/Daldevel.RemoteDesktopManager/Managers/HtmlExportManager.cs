using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class HtmlExportManager
    {
        #region Methods
        public static string Export(System.Collections.Generic.List<Connection> connections, string title, HtmlExportParameters parameters)
        {
            return HtmlExportService.Export(connections, title, parameters);
        }

        public static string GetImageFromConnection(Connection connection)
        {
            return HtmlExportService.GetImageFromConnection(connection);
        }
        #endregion
    }
}
