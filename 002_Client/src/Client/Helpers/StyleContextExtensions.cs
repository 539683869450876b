namespace Client.Helpers
{
    /// <summary>
    /// Helpers on the style of widgets.
    /// </summary>
    public static class StyleContextExtensions
    {
        #region Methods
        /// <summary>
        /// Takes every style class off the widget.
        /// </summary>
        public static void ClearClasses(this Gtk.StyleContext styleContext)
        {
            if (styleContext == null)
            {
                return;
            }

            foreach (string className in styleContext.ListClasses())
            {
                styleContext.RemoveClass(className);
            }
        }
        #endregion
    }
}
