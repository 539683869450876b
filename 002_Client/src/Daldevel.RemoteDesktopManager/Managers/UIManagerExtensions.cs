namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The dialogs of UIManager that the UIService asks for and that MCK.cs does not hold.
    /// </summary>
    public static class UIManagerExtensions
    {
        extension(UIManager)
        {
            public static bool ShowKasperskyMyAccountSettings()
            {
                var wnd = new Client.Windows.MyAccountSettings.KasperskyMyAccountSettingsWindow();
                try
                {
                    return wnd.Run() == (int)Gtk.ResponseType.Ok;
                }
                finally
                {
                    wnd.Destroy();
                }
            }
        }
    }
}
