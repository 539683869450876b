using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The images of the application itself: blank placeholders.
    /// </summary>
    public static class ImageManager
    {
        #region Properties
        public static Image ApplicationLarge => new Image();
        #endregion
    }
}
