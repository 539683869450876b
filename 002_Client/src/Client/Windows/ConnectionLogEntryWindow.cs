namespace Client.Windows
{
    public partial class ConnectionLogEntryWindow
    {
    }
}
