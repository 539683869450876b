namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How the text of a secure note is written: plain, or in Markdown.
    /// </summary>
    public enum SecureNoteType
    {
        Default,
        Markdown
    }
}
