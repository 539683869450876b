// Stand-in for GtkSharp: the Gtk.TreeModel name of the newer binding, which callers alias; nothing of it is called here.
namespace Gtk
{
    public static class TreeModel
    {
    }
}
