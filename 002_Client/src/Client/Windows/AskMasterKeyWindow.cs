namespace Client.Windows
{
    public partial class AskMasterKeyWindow
    {
    }
}
