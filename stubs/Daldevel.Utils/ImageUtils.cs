// Stand-in for ImageUtils of the maker's Daldevel.Utils library, which can't be had here: the members that the code calls.
// The stand-in Daldevel.Drawing.Image carries no pixels, so an image is encoded as a blank 1x1 transparent PNG.
using System.Drawing.Imaging;
using Daldevel.Drawing;

namespace Daldevel.Utils
{
    public static class ImageUtils
    {
        #region Fields
        private const string BlankPngBase64 = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";
        #endregion

        #region Methods
        public static string ImageToBase64(Image image, ImageFormat format)
        {
            return image == null ? string.Empty : BlankPngBase64;
        }
        #endregion
    }
}
