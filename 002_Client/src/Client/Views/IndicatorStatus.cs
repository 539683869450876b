namespace Client.Views
{
    public enum IndicatorStatus
    {
        Passive,
        Active,
    }
}
