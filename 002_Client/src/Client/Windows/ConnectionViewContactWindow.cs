namespace Client.Windows
{
    public partial class ConnectionViewContactWindow
    {
    }
}
