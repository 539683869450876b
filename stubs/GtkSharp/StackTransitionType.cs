// Gtk.StackTransitionType: a stand-in for the GTK# binding's enum that Debian's GTK# 3 (older than GTK 3.10) lacks,
// with the values of GTK's GtkStackTransitionType in libgtk-3.so.0.
namespace Gtk
{
    public enum StackTransitionType
    {
        None = 0,
        Crossfade = 1,
        SlideRight = 2,
        SlideLeft = 3,
        SlideUp = 4,
        SlideDown = 5,
        SlideLeftRight = 6,
        SlideUpDown = 7,
        OverUp = 8,
        OverDown = 9,
        OverLeft = 10,
        OverRight = 11,
        UnderUp = 12,
        UnderDown = 13,
        UnderLeft = 14,
        UnderRight = 15,
        OverUpDown = 16,
        OverDownUp = 17,
        OverLeftRight = 18,
        OverRightLeft = 19
    }
}
