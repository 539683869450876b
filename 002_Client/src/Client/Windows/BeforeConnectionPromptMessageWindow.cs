namespace Client.Windows
{
    public partial class BeforeConnectionPromptMessageWindow
    {
    }
}
