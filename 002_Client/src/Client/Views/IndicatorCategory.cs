namespace Client.Views
{
    public enum IndicatorCategory
    {
        ApplicationStatus,
    }
}
