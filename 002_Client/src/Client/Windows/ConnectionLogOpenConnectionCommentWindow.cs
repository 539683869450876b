namespace Client.Windows
{
    public partial class ConnectionLogOpenConnectionCommentWindow
    {
    }
}
