// BuilderExtensions: a stand-in for Gtk.Builder.GetRawOwnedObject of the newer GTK# binding, which Debian's GTK# 3 lacks.
// An extension method, since the existing Gtk.Builder class can't be added to; it calls libgtk-3.so.0 and libgobject-2.0.so.0.
// It sits in the global namespace so that, like the binding's own member, it is seen from every file, with or without `using Gtk;`.
using System;
using System.Runtime.InteropServices;

public static class BuilderExtensions
{
    #region Native
    [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr gtk_builder_get_object(IntPtr builder, IntPtr name);

    [DllImport("libgobject-2.0.so.0", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr g_object_ref(IntPtr instance);
    #endregion

    /// <summary>
    /// The object of the given id, with a reference that the caller owns (handed on to a GTK# IntPtr constructor).
    /// </summary>
    public static IntPtr GetRawOwnedObject(this Gtk.Builder builder, string name)
    {
        IntPtr nativeName = GLib.Marshaller.StringToPtrGStrdup(name);
        IntPtr raw = gtk_builder_get_object(builder.Handle, nativeName);
        GLib.Marshaller.Free(nativeName);

        if (raw != IntPtr.Zero)
        {
            g_object_ref(raw);
        }

        return raw;
    }
}
