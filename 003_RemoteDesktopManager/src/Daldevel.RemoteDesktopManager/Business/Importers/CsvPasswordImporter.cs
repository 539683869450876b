namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public class CsvPasswordImporter
    {
    }
}
