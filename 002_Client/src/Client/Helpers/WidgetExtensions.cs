namespace Client.Helpers
{
    /// <summary>
    /// Helpers on GTK containers.
    /// </summary>
    public static class WidgetExtensions
    {
        #region Methods
        /// <summary>
        /// Takes every child out of the container and destroys it.
        /// </summary>
        public static void ClearWidgets(this Gtk.Container container)
        {
            if (container == null)
            {
                return;
            }

            foreach (Gtk.Widget child in container.Children)
            {
                container.Remove(child);
                child.Destroy();
            }
        }
        #endregion
    }
}
