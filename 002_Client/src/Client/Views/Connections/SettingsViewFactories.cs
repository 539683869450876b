namespace Client.Views.Connections
{
    /// <summary>
    /// The factories of the views that the settings windows show.
    /// </summary>
    public static class SettingsViewFactories
    {
        #region Properties
        public static SettingsViewFactory SettingsView { get; } = new SettingsViewFactory();
        #endregion
    }
}
