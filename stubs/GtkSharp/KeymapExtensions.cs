// Stand-in for GtkSharp: Gdk.Keymap.ModifierState of the newer binding (Debian's Gdk.Keymap lacks it), through gdk_keymap_get_modifier_state of libgdk-3.so.0.
using System;
using System.Runtime.InteropServices;

public static class KeymapExtensions
{
    [DllImport("libgdk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
    private static extern uint gdk_keymap_get_modifier_state(IntPtr keymap);

    extension(Gdk.Keymap keymap)
    {
        public Gdk.ModifierType ModifierState => (Gdk.ModifierType)gdk_keymap_get_modifier_state(keymap.Handle);
    }
}
