/*
 * Top level of the overview data: an array of entries and an array of warnings, plus a file name
 * and a script string.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class OverviewModel
    {
        public OverviewEntry[] Entries;
        public string FileName;
        public string Script;
        public OverviewWarning[] Warnings;
    }
}
