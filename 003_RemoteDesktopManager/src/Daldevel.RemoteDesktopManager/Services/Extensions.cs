namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Conversions between the program's images and GTK's.
    /// </summary>
    public static class Extensions
    {
        #region Methods
        public static Gdk.Pixbuf ToPixbuf(this Drawing.Image image)
        {
            return (Gdk.Pixbuf)image;
        }
        #endregion
    }
}
