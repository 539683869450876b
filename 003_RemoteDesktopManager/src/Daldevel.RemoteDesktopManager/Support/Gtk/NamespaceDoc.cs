namespace Daldevel.RemoteDesktopManager.Support.Gtk
{
    /// <summary>
    /// The GTK support namespace: the select and result windows import it and use none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
