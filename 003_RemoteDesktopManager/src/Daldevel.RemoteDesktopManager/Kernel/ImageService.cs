using System.IO;
using System.Text.RegularExpressions;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The images of the entries and of files. An entry's image name may end with the colour of its image: "Name#RRGGBB".
    /// </summary>
    public static class ImageService
    {
        #region Members
        private static readonly Regex ColorRegex = new Regex("#(?:[0-9A-Fa-f]{6}|[0-9A-Fa-f]{8})$", RegexOptions.Compiled);
        #endregion

        #region Methods
        /// <summary>
        /// The colour ("#RRGGBB") that ends an image name, or null when it has none.
        /// </summary>
        public static string GetColorFromImageName(string imageName)
        {
            if (string.IsNullOrEmpty(imageName))
            {
                return null;
            }

            var match = ColorRegex.Match(imageName);
            return match.Success ? match.Value : null;
        }

        /// <summary>
        /// The image of a file (an application's executable), or null when there is no such file.
        /// </summary>
        public static Image GetImage(string fileName, int width)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return null;
            }

            return new Image();
        }

        public static Image GetLargeImage(Connection connection)
        {
            return connection?.Image;
        }

        public static Image GetSmallImage(Connection connection)
        {
            return connection?.Image;
        }

        /// <summary>
        /// Whether the entry shows the image of its type in a colour of its own rather than an image of its own.
        /// </summary>
        public static bool IsDefaultColoredImage(Connection connection)
        {
            return connection != null && connection.Image == null && GetColorFromImageName(connection.ImageName) != null;
        }
        #endregion
    }
}
