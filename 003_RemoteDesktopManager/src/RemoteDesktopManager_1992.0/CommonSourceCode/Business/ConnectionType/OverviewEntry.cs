/*
 * Data shapes for one overview entry: a title, subtitle and image, with general, connection and
 * additional row groups and a custom field table. Sub-connection overviews nest inside an entry
 * and repeat the same three row groups one level down, without a table.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class OverviewEntry
    {
        public OverviewRow[] AdditionalInfoRows;
        public OverviewRow[] ConnectionRows;
        public OverviewTable CustomFieldTable;
        public OverviewRow[] GeneralRows;
        public string Image;
        public SubConnectionOverview[] SubConnectionOverviews;
        public string SubTitle;
        public string Title;
    }

    public class SubConnectionOverview
    {
        public OverviewRow[] AdditionalSubRows;
        public OverviewRow[] ConnectionSubRows;
        public OverviewRow[] GeneralSubRows;
        public string Image;
        public string SubTitle;
        public string Title;
    }
}
