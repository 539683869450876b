using System.IO;
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The images that the user adds, kept as files (Name.svg, Name.png) in the CustomImages folder of the application folder.
    /// </summary>
    public static class CustomImageService
    {
        #region Properties
        public static string CustomImageDirectory => Path.Combine(FileService.ApplicationDirectory, "CustomImages");
        #endregion

        #region Methods
        public static string GetCustomImageColorHex(string imageName)
        {
            return ImageService.GetColorFromImageName(imageName);
        }

        public static string GetCustomSvg(string svgName)
        {
            var fileName = GetFileName(svgName, ".svg");
            return fileName == null ? null : File.ReadAllText(fileName);
        }

        public static Image LoadCustomLargeImage(string imageName)
        {
            return GetFileName(imageName, ".png") == null ? null : new Image();
        }

        private static string GetFileName(string imageName, string extension)
        {
            if (string.IsNullOrEmpty(imageName))
            {
                return null;
            }

            var name = imageName.Split('#')[0];
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return null;
            }

            var fileName = Path.Combine(CustomImageDirectory, name + extension);
            return File.Exists(fileName) ? fileName : null;
        }
        #endregion
    }
}
