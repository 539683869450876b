namespace Daldevel.RemoteDesktopManager
{
    public enum DocumentConnectionType
    {
        PlainText,
        HTML,
        Markdown,
        XML,
        XmlOld,
        Certificate,
        Phonebook,
    }
}
