// Stand-in for GtkSharp: Gdk.EventType.DoubleButtonPress of the newer binding, the same event as Debian's TwoButtonPress.
// In the global namespace, so that callers that name it as Gdk.EventType.DoubleButtonPress find it without a using directive.
public static class GdkEventTypeExtensions
{
    extension(Gdk.EventType)
    {
        public static Gdk.EventType DoubleButtonPress => Gdk.EventType.TwoButtonPress;
    }
}
