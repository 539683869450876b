namespace Client.Windows
{
    public partial class ConnectionUnsafePasswordWindow
    {
    }
}
