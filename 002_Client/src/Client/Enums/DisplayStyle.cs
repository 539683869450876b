namespace Client.Enums
{
    /// <summary>
    /// How a remote screen fits its view: scaled to the view, or at its own size with scroll bars.
    /// </summary>
    public enum DisplayStyle
    {
        Scale,
        Scrollbar
    }
}
